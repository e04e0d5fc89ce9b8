/*
 * Animal requests add nothing; their static request methods come from
 * CircusCharacterNetworkRequests.
 */
namespace Characters.Animals
{
    public class NetworkRequests : CircusCharacterNetworkRequests
    {

    }
}
