/*
 * Extends the framework input manager so that, once the base startup coroutine finishes, every
 * virtual mouse device on the same GameObject is mounted with its own name and priority, and after
 * base shutdown each is unmounted.
 */
using Cyrotor;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Input
{
  public class InputManager : Framework.Input.InputManager
  {
    public override IEnumerator DoStart()
    {
      yield return (object) base.DoStart();

      foreach (var mouse in GetComponents<InteractionDevice_VirtualMouse>())
      {
        Debug.Log("Mounting " + mouse.DeviceName);
        mouse.Mount(mouse.DeviceName, mouse.DevicePriority);
      }

      Diagnostics.Log("Mounting complete");
    }

    public override IEnumerator DoShutdown()
    {
      yield return (object) base.DoShutdown();

      foreach (var mouse in GetComponents<InteractionDevice_VirtualMouse>())
      {
        Diagnostics.Log("Un-mounting " + mouse.DeviceName);
        mouse.Unmount();
      }
    }
  }
}
