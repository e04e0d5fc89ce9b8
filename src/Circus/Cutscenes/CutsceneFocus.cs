/*
 * A cutscene that adds nothing to the base Cutscene behaviour.
 */
using UnityEngine;
using UnityEngine.Events;
using Circus.Dialogs;

namespace Circus.Cutscenes
{
    class CutsceneFocus : Cutscene
    {
    }
}
