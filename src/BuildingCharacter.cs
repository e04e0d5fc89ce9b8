/*
 * Drives one visitor character that walks with a NavMeshAgent: its movementState decides the next
 * action whenever a countdown timer runs out. Update also steps the visitor along VisitorManager's
 * entering or leaving waypoint lists and switches to Remove after the last one. Public calls such
 * as EnterCircus, WanderAround, WalkAway, Stop and Remove set a state and then run SetNewAction,
 * which sets the destination, the Speed copied to the agent and the new timer. FixedUpdate handles
 * facing and adjusts NavMeshAgent avoidance priorities, and the pin displays show whether the
 * needed item and topping are in stock. A separate shadow path either renders the model into a
 * small texture or falls back to a plain shadow plane, depending on the graphics setting.
 */
using System.Collections.Generic;
using Characters;
using UnityEngine;
using UnityEngine.AI;

public class BuildingCharacter : Building
{
	/// <summary>
	/// States read by SetNewAction; the Cheer variants play the cheer animation for four seconds
	/// and then switch to GoToCircus or ExitCircus.
	/// </summary>
	private enum MovementState
	{
		GoToCircusAndWait,
		Cheer,
		Remove,
		WanderAround,
		GoToCircus,
		ExitCircus,
		Stop,
		CheerAndLeaveCircus,
		CheerAndGoToCircus
	}

	public ProductionManager.Item ItemNeeded;

	public ProductionManager.Item ToppingItemNeeded;

	/// <summary>
	/// Last availability values passed to ShowPin; the item display is refreshed only when a new
	/// value differs from these.
	/// </summary>
	public bool ItemWasAvailable;

	public bool ToppingItemWasAvailable;

	public UIVisitorInfoDisplay infoDisplay;

	public override UIObjectInfoDisplay ActualDisplay => infoDisplay;

	public Transform CurrentWaitingWaypoint { get; set; }

	public float Speed { get; set; }

	public UIObjectInfoDisplay confettiDisplay;

	public UIObjectInfoDisplay CollectPIN;

	public int CharacterID { get; private set; }

	public int TextureIndex { get; private set; }

	private MovementState lastMovementState { get; set; }

	private MovementState movementState { get; set; }

	/// <summary>
	/// Time.time before which FixedUpdate skips its look-ahead raycast; it is set three seconds
	/// ahead after this visitor changes another visitor's priority.
	/// </summary>
	public float IsAvoidingTimer;

	private BuildingCharacter theOtherCharacter;
	public bool IsHidden;

	[UnityEngine.SerializeField] private GameObject dropShadowPlane;

	private bool shadowQuality;

	/// <summary>
	/// Setting this rebuilds the shadow through SetupShadow, which reads the graphics settings
	/// rather than this value.
	/// </summary>
	public bool ShadowQuality
	{
		get { return shadowQuality; }
		set
		{
			SetupShadow();
			shadowQuality = value;
		}
	}

	[UnityEngine.SerializeField] private Animator animator;

	private BoxCollider boxCollider;

	/// <summary>
	/// Zero when no slowdown check is pending; otherwise the Time.time at which FixedUpdate
	/// rechecks the agent's velocity.
	/// </summary>
	private float checkVelocityTimer;

	[SerializeField] private MeshRenderer dropShadow;

	/// <summary>
	/// Pending shadow change from the visibility callbacks; null means nothing is pending, and
	/// LateUpdate applies a value once and then clears it.
	/// </summary>
	private bool? hideShadowObjects;

	[SerializeField] private NavMeshAgent navAgent;

	[SerializeField] private float normalSpeed;

	[SerializeField] private float rotationSpeed;

	private RenderTexture shadowTexture;

	/// <summary>
	/// Seconds left until Update calls SetNewAction; large values such as 999 or 1E+08 act as a
	/// fallback or a hold, since arrival at a target can zero it first.
	/// </summary>
	private float timer { get; set; }

	public bool GivesEasterEggReward;

	public ParticleSystem GiveMoneyParticlePrefab;

	private bool crossedCashBox;

	/// <summary>
	/// Index into the entering or leaving waypoint list; -1 marks a single-destination walk, where
	/// arrival only zeroes the timer so the next action is chosen.
	/// </summary>
	private int currentWaypoint = -1;

	/// <summary>
	/// Set by MoveTo and cleared on final arrival, so the arrival check in Update only fires while
	/// a walk is under way.
	/// </summary>
	private bool wayInProgress;

	public Camera CharacterCamera;

	[SerializeField]
	public List<Texture2D> Textures;

	public SkinnedMeshRenderer CharacterMeshRenderer;

	public GameObject CharacterModel;

	public Characters.CircusCharacterModel ConnectedCircusCharacter;

	public int protagonistBuildingType;

	public Camera ShadowCamera;

	public void CheerAnimation()
	{
		if (animator != null)
		{
			animator.SetTrigger("Cheer");
		}
	}

	/// <summary>
	/// Re-enables the agent and sends the visitor along the entering waypoints; a non-negative
	/// currentWaypoint makes Update step through the list rather than treat arrival as the end of a
	/// wander.
	/// </summary>
	public void EnterCircus()
	{
		navAgent.enabled = true;
		navAgent.Resume();
		movementState = MovementState.GoToCircus;
		currentWaypoint = 0;
		SetNewAction();
	}

	/// <summary>
	/// Walks to a random path point and then wanders; with the index at -1, arrival ends the walk
	/// and triggers the next wander action.
	/// </summary>
	public void EnterCircusAndWait()
	{
		navAgent.enabled = true;
		navAgent.Resume();
		movementState = MovementState.GoToCircusAndWait;
		currentWaypoint = -1;
		SetNewAction();
	}

	/// <summary>
	/// Reactivates the object if needed, then hides or shows the three pin displays, the mesh and
	/// whichever shadow the graphics setting uses: the plane on low-end devices or low graphics,
	/// the rendered drop shadow otherwise.
	/// </summary>
	public void Hide(bool hideVisitor)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		if (hideVisitor)
		{
			if (infoDisplay != null)
			{
				infoDisplay.TotallyDisabled = true;
				infoDisplay.gameObject.SetActive(false);
			}

			if (confettiDisplay != null)
			{
				confettiDisplay.TotallyDisabled = true;
				confettiDisplay.gameObject.SetActive(false);
			}

			if (CollectPIN != null)
			{
				CollectPIN.TotallyDisabled = true;
				CollectPIN.gameObject.SetActive(false);
			}
		}
		else
		{
			if (infoDisplay != null)
			{
				infoDisplay.TotallyDisabled = false;
				infoDisplay.gameObject.SetActive(true);
			}

			if (confettiDisplay != null)
			{
				confettiDisplay.TotallyDisabled = false;
				confettiDisplay.gameObject.SetActive(true);
			}

			if (CollectPIN != null)
			{
				CollectPIN.TotallyDisabled = false;
				CollectPIN.gameObject.SetActive(true);
			}
		}

		CharacterModel.GetComponent<SkinnedMeshRenderer>().enabled = !hideVisitor;

		if (GameManager.LowEndDevice || !StatsManager.PlayerSettings.HighGraphics)
		{
			if (dropShadowPlane != null)
			{
				dropShadowPlane.gameObject.SetActive(!hideVisitor);
			}
		}
		else
		{
			dropShadow.enabled = !hideVisitor;
		}
	}

	public void HidePin()
	{
		SetFinishedDisplay(false);
		SetConfettiPin(false);
	}

	/// <summary>
	/// Sets identity, needs and a random avoidance priority, then places the visitor by the first
	/// true flag: wandering at a random path point, at the start of the entering or leaving
	/// waypoints, or, by default, at the entrance. Nothing here starts an action; with the timer at
	/// zero from Awake, the first Update calls SetNewAction for the chosen state.
	/// </summary>
	public void Initialize(int characterID, ProductionManager.Item itemNeed, ProductionManager.Item toppingItemNeed,
		bool alreadyInCircus, bool goesToCircus = false, bool exitCircus = false, int textureIndex = 0)
	{
		CharacterID = characterID;
		ItemNeeded = itemNeed;
		ToppingItemNeeded = toppingItemNeed;

		IsEnabled = true;

		// Random.Range with ints excludes the maximum, giving 1 to 99; FixedUpdate's avoidance
		// logic only runs while the priority stays above zero.
		gameObject.GetComponent<NavMeshAgent>().avoidancePriority = Random.Range(1, 100);

		if (Textures != null)
		{
			TextureIndex = textureIndex;
			// textureIndex must be a valid index into Textures.
			CharacterMeshRenderer.material.SetTexture("_MainTex", Textures[TextureIndex]);
		}

		if (alreadyInCircus)
		{
			movementState = MovementState.WanderAround;
			CurrentWaitingWaypoint =
				VisitorManager.PathRandomPoints[Random.Range(0, VisitorManager.PathRandomPoints.Count)];
			transform.position = CurrentWaitingWaypoint.position +
									 new Vector3(Random.Range(-.1f, .1f), 0f, Random.Range(-.1f, .1f));
			// The agent is left disabled after this direct placement; MoveTo enables it again once
			// a wander action walks somewhere.
			navAgent.enabled = false;
		}
		else if (goesToCircus)
		{
			movementState = MovementState.GoToCircus;
			transform.position = VisitorManager.instance.EnteringCircusWaypoints[0].position;
			// Enables the agent at the spawn point; the first Update then runs the GoToCircus
			// branch, which, starting next to the first waypoint, targets index 1.
			MoveTo(transform.position);
			currentWaypoint = 0;
		}
		else if (exitCircus)
		{
			movementState = MovementState.ExitCircus;
			transform.position = VisitorManager.instance.LeavingCircusWaypoints[0].position;
			MoveTo(transform.position);
			currentWaypoint = 0;
		}
		else
		{
			movementState = MovementState.GoToCircusAndWait;
			transform.position = VisitorManager.instance.EnteringCircusWaypoints[0].position;
		}

		// The item pin is only built when there is an item need, since the availability checks and
		// icon text read ItemNeeded.
		if (itemNeed != null)
		{
			ShowPin(IsItemAvailable(), IsToppingAvailable());
		}

		SetupShadow();
		crossedCashBox = !goesToCircus;
	}

	/// <summary>
	/// Like Initialize, but without item needs or the entering and leaving cases; the visitor shows
	/// the confetti pin instead of the item pin.
	/// </summary>
	public void InitializeConfettiCharacter(int characterID, int textureIndex, bool alreadyInCircus)
	{
		CharacterID = characterID;
		IsEnabled = true;
		gameObject.GetComponent<NavMeshAgent>().avoidancePriority = Random.Range(1, 100);
		if (Textures != null)
		{
			TextureIndex = textureIndex;
			CharacterMeshRenderer.material.SetTexture("_MainTex", Textures[TextureIndex]);
		}

		if (alreadyInCircus)
		{
			movementState = MovementState.WanderAround;
			CurrentWaitingWaypoint =
				VisitorManager.PathRandomPoints[Random.Range(0, VisitorManager.PathRandomPoints.Count)];
			transform.position = CurrentWaitingWaypoint.position +
								 new Vector3(Random.Range(-.1f, .1f), 0f, Random.Range(-.1f, .1f));
			navAgent.enabled = false;
		}
		else
		{
			movementState = MovementState.GoToCircusAndWait;
			transform.position = VisitorManager.instance.EnteringCircusWaypoints[0].position;
		}

		SetConfettiPin(true);
		SetupShadow();
	}

	/// <summary>
	/// False when the needed item is the last agriculture item; otherwise true only if production
	/// stock holds an entry with the same ID and at least the needed amount, e.g. needing 3 with 2
	/// in stock gives false.
	/// </summary>
	public bool IsItemAvailable()
	{
		var available = true;

		if (ProductionManager.IsLastAgricultureItem(ItemNeeded))
		{
			available = false;
		}
		else
		{
			available = (ProductionManager.Items.Find(x => x.ID == ItemNeeded.ID && x.Amount >= ItemNeeded.Amount) != null);
		}

		return available;
	}

	/// <summary>
	/// Returns true as soon as any booth inventory holds the topping with at least the needed
	/// amount; booths without inventory are passed over, and a null topping need yields false.
	/// </summary>
	public bool IsToppingAvailable()
	{
		var toppingIsAvailable = false;
		if (ToppingItemNeeded != null)
		{
			if (ProductionManager.BoothSetup != null)
			{
				foreach (var key in ProductionManager.BoothSetup.Keys)
				{
					if (ProductionManager.BoothSetup.ContainsKey(key) && ProductionManager.BoothSetup[key].Inventory != null &&
						ProductionManager.BoothSetup[key].Inventory.Count > 0)
					{
						toppingIsAvailable = (ProductionManager.BoothSetup[key].Inventory
												 .Find(x => x.ID == ToppingItemNeeded.ID &&
															x.Amount >= ToppingItemNeeded.Amount) !=
											  null);
						if (toppingIsAvailable)
						{
							break;
						}
					}
					else
					{
						toppingIsAvailable = false;
					}
				}
			}
		}

		return toppingIsAvailable;
	}

	/// <summary>
	/// Queues true for HideShadowObjects when high graphics are used and the shadow camera is
	/// active; LateUpdate applies it.
	/// </summary>
	public void OnBecameInvisible()
	{
		if (GameManager.LowEndDevice || !StatsManager.PlayerSettings.HighGraphics || !this.enabled)
		{
			return;
		}

		if (ShadowCamera == null || dropShadow == null || !ShadowCamera.gameObject.activeSelf)
		{
			return;
		}

		hideShadowObjects = true;
	}

	/// <summary>
	/// Counterpart that queues false, but only while the shadow camera is inactive.
	/// </summary>
	public void OnBecameVisible()
	{
		if (GameManager.LowEndDevice || !StatsManager.PlayerSettings.HighGraphics || !this.enabled)
		{
			return;
		}

		if (ShadowCamera == null || dropShadow == null || ShadowCamera.gameObject.activeSelf)
		{
			return;
		}

		hideShadowObjects = false;
	}

	/// <summary>
	/// Removing before adding keeps the static click event from holding this handler twice;
	/// OnDestroy removes it again.
	/// </summary>
	protected override void Awake()
	{
		InputManager.Click -= OnClickCharacter;
		InputManager.Click += OnClickCharacter;
		boxCollider = gameObject.GetComponent<BoxCollider>();

		movementState = MovementState.GoToCircusAndWait;
		timer = 0f;
		Speed = 0f;
	}

	/// <summary>
	/// Runs the Remove branch at once, which destroys this object.
	/// </summary>
	public void Remove()
	{
		movementState = MovementState.Remove;
		SetNewAction();
	}

	/// <summary>
	/// On low-end devices or low graphics, shows the plain plane and turns off the camera and
	/// rendered shadow. Otherwise the model moves to the culling layer, and the camera, masked to
	/// that layer alone (13 gives 1 &lt;&lt; 13 = 8192), renders it into a square texture, 32 by 32
	/// by default, shown on the drop shadow.
	/// </summary>
	public void SetupShadow(bool dropShadowFallback = true, int shadowCameraCullingLayer = 13,
		int shadowCameraTextureResolution = 32)
	{
		if (ShadowCamera != null && dropShadow != null)
		{
			if (GameManager.LowEndDevice || !StatsManager.PlayerSettings.HighGraphics)
			{
				ShadowCamera.gameObject.SetActive(false);
				if (dropShadowPlane != null)
				{
					dropShadowPlane.SetActive(true);
				}

				dropShadow.gameObject.SetActive(false);
			}
			else
			{
				if (dropShadowPlane != null)
				{
					dropShadowPlane.SetActive(false);
				}

				CharacterModel.SetLayerRecursively(shadowCameraCullingLayer);
				ShadowCamera.gameObject.SetActive(true);
				// Each call allocates a new render texture with a 16-bit depth buffer and 2x
				// antialiasing; Remove destroys the one last stored here.
				shadowTexture = new RenderTexture(shadowCameraTextureResolution, shadowCameraTextureResolution, 16, RenderTextureFormat.ARGB32)
				{
					antiAliasing = 2
				};

				shadowTexture.Create();
				ShadowCamera.cullingMask = 1 << shadowCameraCullingLayer;
				ShadowCamera.targetTexture = shadowTexture;

				dropShadow.material = new Material(dropShadow.material);
				dropShadow.material.mainTexture = shadowTexture;
				dropShadow.material.color = new Color(0f, 0f, 0f, .1f);
				dropShadow.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Creates a collect pin 1.25 units above the visitor; its button hands this visitor to
	/// DolphinShowManager for a reward part.
	/// </summary>
	public void ShowDolphinShowCollectPIN()
	{
		CollectPIN = ObjectInfoDisplayManager.CreateProductionFinishedDisplay(transform, 0);
		CollectPIN.ChangeButtonEvent(new EventDelegate(OnCollectDolphinShowPINClicked));
		CollectPIN.SetMoveAction(new Vector3(0, 1.25f, 0), 1.0f, false);
	}

	/// <summary>
	/// Skipped once the visitor is disabled, as after WalkAway. The display is built when missing,
	/// or refreshed when either availability flag changed; otherwise the call does nothing.
	/// </summary>
	public void ShowPin(bool itemAvailable, bool toppingItemAvailable)
	{
		if (!IsEnabled)
		{
			return;
		}

		if (infoDisplay == null || ItemWasAvailable != itemAvailable ||
			ToppingItemWasAvailable != toppingItemAvailable)
		{
			// check, if we need to set the new itemAvailable value
			if (ItemWasAvailable != itemAvailable)
			{
				ItemWasAvailable = itemAvailable;
			}

			if (ToppingItemWasAvailable != toppingItemAvailable)
			{
				ToppingItemWasAvailable = toppingItemAvailable;
			}

			SetFinishedDisplay(true);
		}
	}

	/// <summary>
	/// Halts the agent and parks the timer far ahead; unlike StopMovement, it also resets the
	/// waypoint index to 0.
	/// </summary>
	public void Stop()
	{
		movementState = MovementState.Stop;
		currentWaypoint = 0;
		SetNewAction();
	}

	public void StopMovement()
	{
		movementState = MovementState.Stop;
		SetNewAction();
	}

	/// <summary>
	/// Disables the visitor and removes its pins; the zeroed timer makes the next Update run the
	/// Cheer branch, which cheers for four seconds and then walks the entering waypoints until
	/// Remove.
	/// </summary>
	public void WalkAway()
	{
		movementState = MovementState.Cheer;
		timer = 0;
		IsEnabled = false;
		if (infoDisplay)
		{
			ObjectInfoDisplayManager.DestroyDisplay(infoDisplay);
		}

		if (confettiDisplay)
		{
			ObjectInfoDisplayManager.DestroyDisplay(confettiDisplay);
		}

		if (CollectPIN)
		{
			ObjectInfoDisplayManager.DestroyDisplay(CollectPIN);
		}
	}

	public void WanderAround()
	{
		navAgent.enabled = true;
		navAgent.Resume();
		movementState = MovementState.WanderAround;
		SetNewAction();
	}

	/// <summary>
	/// Does nothing for a disabled visitor or while a friend is being visited. When activating, a
	/// missing display is built with icons named from item IDs, e.g. ID 12 gives Icon_12, and the
	/// topping icon is hidden when no topping is needed; an existing display only has its
	/// availability state switched.
	/// </summary>
	protected override void SetFinishedDisplay(bool setActive)
	{
		if (!IsEnabled)
		{
			return;
		}

		if (GameManager.ActualVisitedFriendID.HasValue)
		{
			return;
		}

		if (setActive)
		{
			if (infoDisplay == null)
			{
				infoDisplay = ObjectInfoDisplayManager.CreateVisitorItemDisplay(transform, 0);
				infoDisplay.ChangeButtonEvent(new EventDelegate(Action));
				infoDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1.0f, false);
				infoDisplay.ItemIcon.spriteName = "Icon_" + ItemNeeded.ID;
				if (ToppingItemNeeded != null)
				{
					infoDisplay.ToppingIcon.spriteName = "Icon_" + ToppingItemNeeded.ID;
				}
				else
				{
					infoDisplay.ToppingIcon.gameObject.SetActive(false);
				}

				infoDisplay.LabelAmount.text = ItemNeeded.Amount.ToString();

				infoDisplay.SwitchItemAvailability(this, ItemWasAvailable, ToppingItemWasAvailable);
			}
			else
			{
				infoDisplay.SwitchItemAvailability(this, ItemWasAvailable, ToppingItemWasAvailable);
			}
		}
		else if (infoDisplay != null)
		{
			ObjectInfoDisplayManager.DestroyDisplay(infoDisplay);
		}
	}

	/// <summary>
	/// Linear search over the animator's parameters, run every Update before MoveSpeed is written.
	/// </summary>
	private bool AnimatorContainsParam(string paramName)
	{
		foreach (var parameter in animator.parameters)
		{
			if (parameter.name == paramName)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// While the agent moves along a path, its own turning is switched off and the body is slerped
	/// toward the steering target at rotationSpeed; otherwise the agent turns itself at 100 degrees
	/// per second.
	/// </summary>
	private void FixedUpdate()
	{
		if (navAgent.hasPath)
		{
			if (navAgent.velocity.magnitude > 0.01f)
			{
				navAgent.angularSpeed = 0f;
				Quaternion targetRotation = Quaternion.LookRotation(navAgent.steeringTarget - navAgent.transform.position);
				transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.fixedDeltaTime);
			}
			else
			{
				navAgent.angularSpeed = 100;
			}
		}
		else
		{
			navAgent.angularSpeed = 100;
		}

		// In Unity's avoidance, a lower priority value is more important; a visitor raised to 0
		// leaves this whole block.
		if (navAgent.avoidancePriority > 0)
		{
			if (Speed > 0.1f)
			{
				// A speed below normalSpeed minus 0.1 while walking starts a two-second check; if
				// the visitor is still that slow then, its priority becomes 0 so others give way.
				// E.g. normalSpeed 1.5 with velocity 1.2 at both moments sets 0.
				if (navAgent.velocity.magnitude < normalSpeed - 0.1f && checkVelocityTimer == 0f)
				{
					checkVelocityTimer = Time.time + 2f;
				}
			}

			if (checkVelocityTimer > 0f && checkVelocityTimer < Time.time)
			{
				if (Speed > 0.1f)
				{
					if (navAgent.velocity.magnitude < normalSpeed - 0.1f)
					{
						navAgent.avoidancePriority = 0;
					}
				}

				checkVelocityTimer = 0f;
			}

			// Once IsAvoidingTimer has passed, a 1.5-unit ray at height 0.4 looks ahead on layer
			// 13. If both visitors are leaving, or both are entering, waiting or wandering, and
			// this one is faster while the other has the larger number, the other gets this number
			// minus one and this one yields; e.g. 40 and 70 makes the other 39.
			if (IsAvoidingTimer < Time.time && Speed > 0f)
			{
				var characterLayer = 1 << 13;
				var layer = (LayerMask)characterLayer;
				RaycastHit hit;
				if (Physics.Raycast(new Vector3(transform.position.x, 0.4f, transform.position.z), transform.forward, out hit, 1.5f, layer))
				{
					theOtherCharacter = hit.collider.gameObject.GetComponent<BuildingCharacter>();
					if (theOtherCharacter != null)
					{
						if ((movementState == MovementState.ExitCircus && theOtherCharacter.movementState == MovementState.ExitCircus) ||
                            ((movementState == MovementState.GoToCircus || movementState == MovementState.GoToCircusAndWait || movementState == MovementState.WanderAround) && (theOtherCharacter.movementState == MovementState.GoToCircus || theOtherCharacter.movementState == MovementState.GoToCircusAndWait || theOtherCharacter.movementState == MovementState.WanderAround)))
						{
							if (navAgent.velocity.magnitude > theOtherCharacter.navAgent.velocity.magnitude &&
								theOtherCharacter.gameObject.GetComponent<NavMeshAgent>().avoidancePriority >
								gameObject.GetComponent<NavMeshAgent>().avoidancePriority)
							{
								IsAvoidingTimer = Time.time + 3;
								theOtherCharacter.gameObject.GetComponent<NavMeshAgent>().avoidancePriority =
									gameObject.GetComponent<NavMeshAgent>().avoidancePriority - 1;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only when VisitorManager accepts the easter egg click: a visitor walking in cheers and keeps
	/// walking in, while any other state cheers and then leaves. SetNewAction runs at once, so the
	/// cheer starts immediately.
	/// </summary>
	private void HandleEasterEggAction()
	{
		if (VisitorManager.ClickEasterEgg())
		{
			movementState = movementState == MovementState.GoToCircus
				? MovementState.CheerAndGoToCircus
				: MovementState.CheerAndLeaveCircus;
			timer = 0f;
			SetNewAction();
		}
	}

	private void HideShadowObjects(bool hidden)
	{
		ShadowCamera.gameObject.SetActive(hidden);
		dropShadow.gameObject.SetActive(hidden);
	}

	/// <summary>
	/// Applies a pending shadow change once per frame after the Updates, then clears it.
	/// </summary>
	private void LateUpdate()
	{
		if (hideShadowObjects != null)
		{
			HideShadowObjects(hideShadowObjects.Value);
			hideShadowObjects = null;
		}
	}

	/// <summary>
	/// The agent is enabled before SetDestination, since a disabled agent cannot take a
	/// destination; wayInProgress lets Update detect arrival.
	/// </summary>
	private void MoveTo(Vector3 worldPosition)
	{
		navAgent.enabled = true;
		wayInProgress = true;
		navAgent.SetDestination(worldPosition);
	}

	/// <summary>
	/// Every visitor gets each click from the static event and raycasts up to 100 units through the
	/// mouse position, acting only when the hit object is itself and it gives the easter egg
	/// reward. Clicks over UI, before the game is initialized, while visiting a friend, or on a
	/// destroyed or inactive visitor are ignored.
	/// </summary>
	private void OnClickCharacter(Vector3 pos)
	{
		if (this == null || gameObject == null || !gameObject.activeSelf || UICamera.hoveredObject != UICamera.fallThrough ||
			!GameManager.GameInitialized || GameManager.ActualVisitedFriendID.HasValue)
		{
			return;
		}

		if (CameraController.TheCamera == null)
		{
			return;
		}

		var ray = CameraController.TheCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 100f) && hit.transform.gameObject == gameObject && GivesEasterEggReward)
		{
			GameManager.LastSelectedTransform = transform;
			HandleEasterEggAction();
		}
	}

	private void OnCollectDolphinShowPINClicked()
	{
		DolphinShowManager.Instance.CollectRewardPart(this);
	}

	private void OnDestroy()
	{
		InputManager.Click -= OnClickCharacter;
	}

	/// <summary>
	/// Uses the same guards as SetFinishedDisplay; creates the confetti pin once, with its button
	/// calling Action, or destroys it.
	/// </summary>
	private void SetConfettiPin(bool setActive)
	{
		if (!IsEnabled)
		{
			return;
		}

		if (GameManager.ActualVisitedFriendID.HasValue)
		{
			return;
		}

		if (setActive)
		{
			if (confettiDisplay == null)
			{
				confettiDisplay = ObjectInfoDisplayManager.CreateConfettiVisitorDisplay(transform, 0);
				confettiDisplay.ChangeButtonEvent(new EventDelegate(Action));
				confettiDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1.0f, false);
			}
		}
		else if (confettiDisplay != null)
		{
			ObjectInfoDisplayManager.DestroyDisplay(confettiDisplay);
		}
	}

	/// <summary>
	/// Runs the branch for the current state, which usually sets a destination, Speed and the next
	/// timer and may move on to a follow-up state; the final Speed is copied to the agent after
	/// every branch.
	/// </summary>
	private void SetNewAction()
	{
		switch (movementState)
		{
			case MovementState.WanderAround:
				// An int Random.Range gives 1 to 10: 1-4 play IdleSpecial1-4 and idle for 5 to 10
				// seconds, 5-7 idle for 2.5 to 7.5 seconds, and 8-10 walk to a new point. The
				// 0.0001 speed stays above zero, so FixedUpdate's look-ahead still runs, but it is
				// below the 0.1 slowdown threshold.
				var idleActionNr = Random.Range(1, 11);
				if (idleActionNr <= 4)
				{
					animator.SetTrigger("IdleSpecial" + idleActionNr);
					Speed = 0.0001f;
					timer = 5f + Random.value * 5f;
				}
				else if (idleActionNr <= 7)
				{
					Speed = 0.0001f;
					timer = 2.5f + Random.value * 5f;
				}
				else
				{
					Transform randomPoint;
					const int MAX_TRIES = 100;
					int tries = 0;

					// Retries up to 100 times for a point no active character is waiting at, this
					// one's current point included; after that, the last pick is used even if
					// taken.
					do
					{
						var randomPointIndex = Random.Range(0, VisitorManager.PathRandomPoints.Count);
						randomPoint = VisitorManager.PathRandomPoints[randomPointIndex];
						tries++;
					} while (tries < MAX_TRIES &&
					         VisitorManager.activeCharacter.Find(obj => obj.CurrentWaitingWaypoint == randomPoint));

					CurrentWaitingWaypoint = randomPoint;
					MoveTo(CurrentWaitingWaypoint.position +
						   new Vector3(Random.Range(-.1f, .1f), 0f, Random.Range(-.1f, .1f)));
					Speed = normalSpeed;
					// The walk time at normal speed, e.g. 6 units at speed 2 gives 3 seconds;
					// arrival with the index at -1 zeroes it sooner.
					timer = Vector3.Distance(transform.position, CurrentWaitingWaypoint.position) / Speed;
				}

				break;

			case MovementState.Cheer:
				CheerAnimation();
				Speed = 0.0001f;
				timer = 4f;
				movementState = MovementState.GoToCircus;
				break;

			case MovementState.CheerAndGoToCircus:
				CheerAnimation();
				Speed = 0.0001f;
				timer = 4f;
				movementState = MovementState.GoToCircus;
				break;

			case MovementState.CheerAndLeaveCircus:
				CheerAnimation();
				Speed = 0.0001f;
				timer = 4f;
				movementState = MovementState.ExitCircus;
				break;

			// Walks to a random path point and switches to WanderAround; the 999-second timer is a
			// fallback, since arrival with the index at -1 zeroes it.
			case MovementState.GoToCircusAndWait:
				CurrentWaitingWaypoint =
					VisitorManager.PathRandomPoints[Random.Range(0, VisitorManager.PathRandomPoints.Count)];
				MoveTo(CurrentWaitingWaypoint.position);
				Speed = normalSpeed;
				timer = 999f;
				movementState = MovementState.WanderAround;
				break;

			// Starts from whichever end of the entering waypoints is nearer: near the first, it
			// aims at index 1; near the last, it aims at the last index, so arrival there goes
			// straight to Remove. E.g. with 5 waypoints, a visitor closer to index 4 targets 4.
			case MovementState.GoToCircus:
				if (Vector3.Distance(transform.position, VisitorManager.instance.EnteringCircusWaypoints[0].position) <
					Vector3.Distance(transform.position,
						VisitorManager.instance.EnteringCircusWaypoints[
							VisitorManager.instance.EnteringCircusWaypoints.Count - 1].position))
				{
					currentWaypoint = 1;
				}
				else
				{
					currentWaypoint = VisitorManager.instance.EnteringCircusWaypoints.Count - 1;
				}

				CurrentWaitingWaypoint = VisitorManager.instance.EnteringCircusWaypoints[currentWaypoint];
				MoveTo(CurrentWaitingWaypoint.position);
				Speed = normalSpeed;
				timer = 999f;
				break;

			// Aims at the second leaving waypoint; while currentWaypoint is non-negative, Update
			// steps further along the list on arrival.
			case MovementState.ExitCircus:
				CurrentWaitingWaypoint = VisitorManager.instance.LeavingCircusWaypoints[1];
				MoveTo(CurrentWaitingWaypoint.position);
				Speed = normalSpeed;
				timer = 999f;
				break;

			case MovementState.Remove:

				if (infoDisplay != null)
				{
					ObjectInfoDisplayManager.DestroyDisplay(infoDisplay);
				}

				if (confettiDisplay != null)
				{
					ObjectInfoDisplayManager.DestroyDisplay(confettiDisplay);
				}

				if (VisitorManager.activeCharacter.Contains(this))
				{
					VisitorManager.activeCharacter.Remove(this);
				}

				if (VisitorManager.activeCircusVisitorEntering.Contains(this))
				{
					VisitorManager.activeCircusVisitorEntering.Remove(this);
				}

				if (VisitorManager.activeCircusVisitorLeaving.Contains(this))
				{
					VisitorManager.activeCircusVisitorLeaving.Remove(this);
				}

				Destroy(gameObject);
				Destroy(shadowTexture);
				break;

			// A 1E+08 timer practically never runs out, so the visitor stays put until another
			// call changes its state.
			case MovementState.Stop:
				if (navAgent.enabled)
				{
					navAgent.Stop();
				}

				timer = 1E+08f;
				break;
		}

		lastMovementState = movementState;

		navAgent.speed = Speed;
	}

	/// <summary>
	/// Counts the timer down and runs SetNewAction when it expires. Arrival within 0.1 units of the
	/// target steps to the next entering or leaving waypoint, switches to Remove after the last
	/// one, or, with a -1 index, zeroes the timer so the next action is chosen.
	/// </summary>
	private void Update()
	{
		timer -= Time.deltaTime;
		if (timer <= 0f)
		{
			SetNewAction();
		}

		if (CurrentWaitingWaypoint != null && wayInProgress &&
			Vector3.Distance(transform.position, CurrentWaitingWaypoint.position) < 0.1f)
		{
			if (currentWaypoint >= 0)
			{
				if (movementState == MovementState.GoToCircus)
				{
					if (currentWaypoint >= VisitorManager.instance.EnteringCircusWaypoints.Count - 1)
					{
						// The zeroed timer makes the next Update run the Remove branch.
						movementState = MovementState.Remove;
						timer = 0;
						wayInProgress = false;
					}
					else
					{
						CurrentWaitingWaypoint = VisitorManager.instance.EnteringCircusWaypoints[++currentWaypoint];
						MoveTo(CurrentWaitingWaypoint.position);
					}
				}
				else if (movementState == MovementState.ExitCircus)
				{
					if (currentWaypoint >= VisitorManager.instance.LeavingCircusWaypoints.Count - 1)
					{
						movementState = MovementState.Remove;
						timer = 0;
						wayInProgress = false;
					}
					else
					{
						CurrentWaitingWaypoint = VisitorManager.instance.LeavingCircusWaypoints[++currentWaypoint];
						MoveTo(CurrentWaitingWaypoint.position);
					}
				}
			}
			else
			{
				timer = 0;
				wayInProgress = false;
			}
		}

		if (AnimatorContainsParam("MoveSpeed"))
		{
			animator.SetFloat("MoveSpeed", Speed);
		}
	}
}
