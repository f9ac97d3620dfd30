using Bolt;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class SharkTargetBehavior : Bolt.EntityEventListener<ISharkState>
{
	#if UNITY_EDITOR
	[HideInInspector]
	#else
    [SerializeField]
	#endif
	private BoxCollider	sharkCollider;
	#if UNITY_EDITOR
	[HideInInspector]
	#else
    [SerializeField]
	#endif
	private CharacterController controller;
	#if UNITY_EDITOR
	[HideInInspector]
	#else
    [SerializeField]
	#endif
	private float sineFrequency, magnitude, turnAmount;

	#if UNITY_EDITOR
	[HideInInspector]
	#else
	[SerializeField]
	#endif
	private Animator sharkAnims;

	public MovementControlSettings movControls;

	[HideInInspector]
	public SharkScenario scenario;
	[HideInInspector]
	public bool ignoreBots = false;

	public GameConfig config;


	public override void Attached()
	{
		state.SetTransforms(state.SharkTransform, transform);

		if(entity.isOwner)
		{
			state.Health = 2;
		}
			
		sharkCollider.OnTriggerEnterAsObservable().Subscribe(OnSharkBodyEnter);

		movControls.currSpeed = movControls.baseSpeed = config.gameData.Match.shark.baseSpeed;

		state.SetAnimator(sharkAnims);

	}


	public void SetScenario(SharkScenario scene)
	{
		scenario = scene;

		if(scenario == SharkScenario.DesignerTest)
		{
			transform.position = transform.position = new Vector3(0f, 0f, 350f);
			ignoreBots = true;
		}

		else if(scenario == SharkScenario.NormalPlay)
		{
			transform.position = transform.position = new Vector3(UnityEngine.Random.Range(-400, 400), 0f, UnityEngine.Random.Range(-400, 400));
		}

		transform.rotation = Quaternion.Euler(0f, 90f, 0f);
	}



	public override void SimulateOwner()
	{
		SimulateTest();
	}




	public void SimulateTest()
	{
		if(!entity.isControlled)
		{
			controller.Move(transform.forward * BoltNetwork.frameDeltaTime * movControls.currSpeed);

			movControls.oldMovDir = movControls.newMovDir;
			transform.Rotate(Vector3.up * Time.deltaTime * 65f, Space.World);
			movControls.newMovDir = transform.forward;
			movControls.desiredVelocity = transform.forward * movControls.currSpeed;
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);

			state.XDIR = 0.25f;

			SimulateSharkSwim();
		}

	}



	public void OnSharkBodyEnter(Collider other)
	{
		Projectile proj;

		proj = other?.GetComponent<Projectile>();

		if(proj == null)
			return;

		PlayerBehavior playerEnt = proj.owner?.GetComponent<PlayerBehavior>();

		if (playerEnt == null)
			return;

		if (playerEnt.state.PlayerInfo.IsDisabled)
			return;

		if (playerEnt.entity.hasControl)
		{
			Vibrations.LightVibration();
		}

		if(entity.isOwner)
		{
			if(playerEnt.entity.isControlled)
			{
				state.Health -= 1;
			}

			else if(!playerEnt.entity.isControlled && !ignoreBots)
			{
				state.Health -= 1;
			}
		}

		Instantiate(proj.onHitVFX, proj.transform.position, Quaternion.identity);

		Destroy(proj.gameObject);

		if(state.Health < 1)
		{
			playerEnt.SetFirstShark();

			sharkCollider.enabled = false;

			gameObject.SetActive(false);
		}
	}



	public void SimulateSharkSwim()
	{
		float dot = Vector3.Dot(transform.right, movControls.desiredVelocity.normalized);
		float forceDirection = dot < 0.0f ? -Mathf.Pow(Mathf.Abs(dot), movControls.turnBlendPower) : Mathf.Pow(dot, movControls.turnBlendPower);

		var range = new UnityEngine.SocialPlatforms.Range(28, 35);
		var speedReducer = 1.0f - Mathf.Clamp01((float)(range.count - (range.from - 5)) / range.count);

		movControls.finalSpeed *= speedReducer;
		movControls.animSpeed *= speedReducer;
		movControls.animSpeed = Mathf.Clamp(movControls.animSpeed + (movControls.SpeedAcc), 0, movControls.tailSpeed);
		movControls.finalSpeed += movControls.animSpeed * Time.deltaTime;
		movControls.finalSpeed = Mathf.Clamp01(movControls.finalSpeed);
	}





}
