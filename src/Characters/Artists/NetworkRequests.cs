/*
 * Artist requests add nothing to the static methods of CircusCharacterNetworkRequests.
 */
using JsonTable = JsonWorkaround.JsonTable;

namespace Characters.Artists
{
    public class NetworkRequests : CircusCharacterNetworkRequests
    {

    }
}
