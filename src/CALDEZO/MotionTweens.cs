/*
 * Coroutines that move a Transform toward a target one frame at a time. One interpolates linearly
 * over a fixed duration using a supplied delta-time source; the other steps along a fixed
 * direction at a set speed until within one unit, past the target, or cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace CALDEZO {
  public static partial class Motion {
    public static IEnumerator MoveToLinear(GetDeltaTime dt, Transform trans, Point targetPoint, float time) {
      var progress = 0.0f;
      var startPos = trans.GetPos();

      while(progress < time) {
        trans.WithPosition(Vector3.Lerp(startPos, targetPoint, progress/time));
        progress += dt();
        yield return null;
      }

      // The final Lerp with 1 lands exactly on the target even when progress overshot time: time
      // 1, dt 0.3 gives fractions 0, 0.3, 0.6, 0.9, then 1.
      trans.WithPosition(Vector3.Lerp(startPos, targetPoint, 1));
    }

    public static IEnumerator MoveToCurved(GetDeltaTime dt, Transform trans, Transform targetPoint, float speed, Func<float, float> curve, CancellationToken cancel) {
      var dist = CALDEZO.Vector.DistanceTo(trans.position, targetPoint.position);
      // The direction is taken once, so later steps keep that heading while only the distance is
      // rechecked.
      Direction dir = CALDEZO.Vector.DirectionTo(trans.position, targetPoint.position);
      var prevDist = dist;

      while(dist > 1 && !cancel.IsCancellationRequested) {
        // move towards
        trans.WithPosition( trans.position + dir.Value * speed * Time.deltaTime );

        // lock on
        dist = CALDEZO.Vector.DistanceTo(trans.position, targetPoint.position);

        // determine if we've overshot it
        if(prevDist > dist) {
          // assign the new distance
          prevDist = dist;

          // wait til the next frame
          yield return null;
        }
        else {
          break;
        }
      }

      if(!cancel.IsCancellationRequested)
        trans.WithPosition( targetPoint.position );
    }
  }
}
