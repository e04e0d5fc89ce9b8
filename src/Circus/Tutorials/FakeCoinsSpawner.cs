/*
 * Plays the coin sound and flies an amount display from Origin; no balance is changed here.
 */
using UnityEngine;

namespace Circus.Tutorials
{
  internal class FakeCoinsSpawner : MonoBehaviour
  {
    public Transform Origin;

    public void SimulateGetCoins(int amount)
    {
      AudioManager.PlaySound(AudioManager.Instance.SoundCoinsAdded, 1f, false);
      ObjectInfoDisplayManager.CreateFlyingDisplay(this.Origin, amount, "Diamant", ObjectInfoDisplayManager.DiamondFlyingTo, new Vector2(128f, 128f), 1f, true, (EventDelegate) null);
    }
  }
}
