/*
 * NavMeshAgent helpers that move an agent by setting a destination, either at an absolute point or
 * offset from its position by a direction, and that pause or resume it.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CALDEZO {
  public static partial class Motion
  {
    public static Vector3 Position(this NavMeshAgent agent) {
      return agent.transform.position;
    }

    public static void Move(this NavMeshAgent agent, Direction direction) {
      // Direction is normalized, so the destination is one unit from the agent along it.
      agent.SetDestination(agent.Position() + direction.Value);
    }

    public static void Move(this NavMeshAgent agent, Point position) {
       agent.SetDestination(position.Value);
     }

    public static void EnableAgent(this NavMeshAgent agent) {
      // isStopped is only touched while the agent is on a NavMesh; the update flags are set either
      // way.
      if(agent.isOnNavMesh)
        agent.isStopped = false;
      agent.updatePosition = true;
      agent.updateRotation = true;
    }

    public static void DisableAgent(this NavMeshAgent agent) {
      agent.updatePosition = false;
      agent.updateRotation = false;
      if(agent.isOnNavMesh)
        agent.isStopped = true;
    }
  }
}
