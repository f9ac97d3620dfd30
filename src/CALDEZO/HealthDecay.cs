/*
 * A component holding inspector-set decay settings; its Update counts a timer down by frame time
 * while the timer stays positive.
 */
using UnityEngine;

namespace CALDEZO
{
	public class HealthDecay : ECS.RhinoComponent
	{
		// serializable
		[SerializeField] private float decayAmount;
		[SerializeField] private float decayRateInSeconds;
		[SerializeField] private float incrementPercent;
		[SerializeField] private float decreasePercent;

		private float timeElapsed;
		private float newAmount;

		public float DecayAmount { get => decayAmount; set => decayAmount = value; }

		private void Update () {
			// The timer can end below zero: 0.01 minus a 0.016 s frame leaves -0.006.
			if (timeElapsed > 0) timeElapsed -= Time.deltaTime;
		}

		public void DecreaseDecayAmount () {

		}

		public void DecreaseDecayPercent () {

		}
	}
}
