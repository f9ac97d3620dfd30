using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace CALDEZO
{
  public static class GameRules {
    /// <summary>
    ///   Run through a list of game rules, if one fails then this will return false.
    /// </summary>
    public static bool Pass(this Rules rules) {
      // An empty Rules list passes. Checking stops at the first false, so later rules are not
      // evaluated.
      foreach (var rule in rules)
      {
        if (!rule()) {
          return false;
        }
      }
      return true;
    }

    public class Cooldown {
      private readonly float maxTime;

      public Cooldown(float maxTime, bool startNow = false) {
        this.maxTime = maxTime;
        if (startNow) {
          Restart();
        }
      }

      public float TimeRemaining { get; private set; }
      public float TimeElapsed => maxTime - TimeRemaining;

      public event Action Done;

      public bool IsCoolingDown() => TimeRemaining > 0; //if has any time remaining

      /// <summary>
      ///   Call this method to restart the counter once it has completed
      /// </summary>
      public void Restart() {
        // Only one Elapse coroutine runs per cooldown. Restarting mid-run just resets the time, so
        // Done fires once per run.
        if (!IsCoolingDown()) {
          TimeRemaining = maxTime;
          MainThreadDispatcher.StartUpdateMicroCoroutine(Elapse());
        } 
        TimeRemaining = maxTime;
      }

      IEnumerator Elapse() {
        while (IsCoolingDown()) {
          // TimeRemaining can go below zero on the last frame, so TimeElapsed can exceed maxTime.
          TimeRemaining -= Time.deltaTime;
          yield return null;
        }
        Done?.Invoke();
      }
    }

    public class Rules : List<Func<bool>> { }
  }
}
