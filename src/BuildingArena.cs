/*
 * Runs the arena scene: a carousel holding one actor per distinct animal and artist type, turned
 * one slot at a time to bring an actor onto a rising podium, and a show mode with randomly
 * cheering visitors. The static Show and Hide swap the main camera, audio listener, UI and
 * mouse-wheel handler for the arena's own. Show also clears everything spawned before, and
 * SetupOverview or SetupShow then fills the scene. RotateLeft and RotateRight only build an ease
 * curve and reset a timer. Update plays that curve frame by frame, then raises the podium and
 * plays the actor's happy animation. All static calls go through Instance, which Awake sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Characters;
using Characters.Animals;
using Characters.Artists;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BuildingArena : Building {
    #region Serializable Properties
    
    public Camera ArenaCamera;
    public Transform Carousel;
    [SerializeField]
    private float rotationTime = 1.0f;
    public Transform Podium;
    public Transform[] VisitorSpawnPoints;
    /// <summary>
    /// Set in Awake, so the static methods fail until an arena has woken.
    /// </summary>
    public static BuildingArena Instance { get; set; }
    /// <summary>
    /// Always actors[currentActorKey] once set. While the carousel is idle, Update holds it 0.15
    /// above the podium's local height.
    /// </summary>
    public BuildingCharacter CurrentActor { get; set; }
    #endregion

    #region Fields
    private List<BuildingCharacter> actors = new List<BuildingCharacter>();
    /// <summary>
    /// Model count from the last SpawnActors. A different count resets the saved angle and the
    /// selection.
    /// </summary>
    private int actorCountRemembered;
    
    /// <summary>
    /// Angle saved when a step finishes and restored by SpawnActors, so reopening the overview with
    /// the same actors shows the same actor.
    /// </summary>
    private Vector3 carouselRotationRemembered = new Vector3(0, 90, 0);
    private Vector3 rotateCarouselTo = Vector3.zero;
    
    /// <summary>
    /// Index into actors, wrapped at both ends by the rotate methods.
    /// </summary>
    private int currentActorKey;
    
    /// <summary>
    /// Null until the first SetupShow, which RemoveVisitors checks for.
    /// </summary>
    List<BuildingCharacter> _instantiatedVisitors;
    
    [SerializeField]
    private Light _lightOverview;
    
    [SerializeField]
    private Light _lightShow;
    
    /// <summary>
    /// Maps elapsed seconds to the carousel's y angle during one step.
    /// </summary>
    private AnimationCurve rotationCurve = new AnimationCurve();
    /// <summary>
    /// 360 divided by the actor count, so one step moves exactly one slot.
    /// </summary>
    private float rotationAngleStep;
    /// <summary>
    /// Starts far above rotationTime, so Update treats the carousel as idle and the first rotate
    /// call isn't blocked.
    /// </summary>
    private float rotationTimer = 999.0f;
    
    /// <summary>
    /// Kept so starting or ending a show stops the previous WhileShow loop first.
    /// </summary>
    private Coroutine _whileShowCoroutine;
    #endregion

    #region Methods
    
    public static void Hide(){
        // Reenable main camera
        CameraController.TheCamera.enabled = true;
        Instance.ArenaCamera.enabled = false;
        // enable audio listener
        CameraController.CameraTransform.GetComponentInChildren<AudioListener>().enabled = true;
        // Reenable UI
        GameManager.GetGUIElement<GUIActionBar>().Open();
        GameManager.ShowHUDs();
        
        // Reenable Info Displays
        ObjectInfoDisplayManager.ActivateAllDisplays();

        // The wheel would otherwise keep turning the hidden carousel.
        InputManager.MouseWheel -= Instance.MouseWheel;
        Instance.gameObject.SetActive(false);
        
        VisitorManager.HideAllVisitor(false);
    }
    
    public static void RotateLeft() {
        // Drops input until the current step has finished, so steps never overlap.
        if (Instance.rotationTimer < Instance.rotationTime)
            return;
        if (Instance.actors == null || Instance.actors.Count == 0)
            return;
        
        // Drops the podium and its actor before the turn starts.
        Instance.ResetPodium();

        // Left adds one step to the current angle. With 4 actors the step is 90, so an angle of 90
        // targets 180.
        float rotationTarget = Instance.Carousel.transform.localEulerAngles.y + Instance.rotationAngleStep;
        
        Instance.rotationCurve = AnimationCurve.EaseInOut(
            0,
            Instance.Carousel.transform.localEulerAngles.y,             
            Instance.rotationTime, 
            rotationTarget);
        Instance.rotationTimer = 0.0f;
                
        // Wraps forward. With 4 actors, key 3 goes to 0.
        if (Instance.currentActorKey >= Instance.actors.Count-1) {
            Instance.currentActorKey = 0;
        } else {
            Instance.currentActorKey++;
        }
        
        Instance.CurrentActor = Instance.actors[Instance.currentActorKey];
        // Update UI
        GameManager.GetGUIElement<GUICircusOverview>().UpdateData(Instance.CurrentActor.ConnectedCircusCharacter);
    }
    
    public static void RotateRight() {
        if (Instance.rotationTimer < Instance.rotationTime)
            return;
        if (Instance.actors == null || Instance.actors.Count == 0)
            return;
        
        Instance.ResetPodium();
        // Right subtracts one step, turning the other way.
        float rotationTarget = Instance.Carousel.transform.localEulerAngles.y - Instance.rotationAngleStep;
        
        Instance.rotationCurve = AnimationCurve.EaseInOut(
            0,
            Instance.Carousel.transform.localEulerAngles.y,             
            Instance.rotationTime, 
            rotationTarget);
        Instance.rotationTimer = 0.0f;
        
        // Wraps backward. Key 0 goes to Count-1.
        if (Instance.currentActorKey <= 0) {
            Instance.currentActorKey = Instance.actors.Count-1;
        } else {
            Instance.currentActorKey--;
        }
        
        Instance.CurrentActor = Instance.actors[Instance.currentActorKey];
        
        // Update UI
        GameManager.GetGUIElement<GUICircusOverview>().UpdateData(Instance.CurrentActor.ConnectedCircusCharacter);
    }

    public static void Show() {
        Instance.gameObject.SetActive(true);
        Instance.ArenaCamera.enabled = true;
        CameraController.TheCamera.enabled = false;
        // Deactivate internal audio listener
        CameraController.CameraTransform.GetComponentInChildren<AudioListener>().enabled = false;

        // The podium stays hidden until SetupOverview shows it.
        Instance.Podium.gameObject.SetActive(false);
        // Disable HUDs and UI
        GameManager.GetGUIElement<GUIActionBar>().Close();
        GameManager.HideHUDs(true, true, true);
        ObjectInfoDisplayManager.DeactivateAllDisplays();

        // Removing first keeps repeated Show calls from subscribing the handler twice. Removing a
        // handler that isn't subscribed does nothing in C#.
        InputManager.MouseWheel -= Instance.MouseWheel;
        InputManager.MouseWheel += Instance.MouseWheel;
        // Clears actors and visitors from any earlier visit. SetupOverview or SetupShow must be
        // called after this to populate the arena.
        Instance.Dispose();
    }
    
    public void Dispose() {
        Instance.RemoveActors();
        Instance.RemoveVisitors();
    }
    
    /// <summary>
    /// Stops the visitor cheer loop. The visitors themselves stay until removed.
    /// </summary>
    public void OnShowEnd() {
        if (_whileShowCoroutine != null)
        {
            StopCoroutine(_whileShowCoroutine);
        }
        _whileShowCoroutine = null;
    }
    
    public void OnShowStart() {
        if (_whileShowCoroutine != null)
        {
            StopCoroutine(_whileShowCoroutine);
        }
        // Any running loop was stopped above, so only one cheer loop runs at a time.
        _whileShowCoroutine = StartCoroutine(WhileShow());
    }
    
    /// <summary>
    /// SpawnActors runs first so CurrentActor is set before PlayActorHappyAnim checks it.
    /// </summary>
    public void SetupOverview() {
        Instance.SpawnActors();
        Instance.StartCoroutine(Instance.PlayActorHappyAnim());
        Instance.Podium.gameObject.SetActive(true);
        
        _lightOverview.gameObject.SetActive(true);
        _lightShow.gameObject.SetActive(false);
    }
    
    public void SetupShow() {
        RemoveActors();
        
        _instantiatedVisitors = new List<BuildingCharacter>();
        // Spawns one visitor per spawn point, each starting to cheer at once.
        using (List<Transform>.Enumerator enumerator = VisitorSpawnPoints.ToList().GetEnumerator()) {
            while (enumerator.MoveNext()) {
                Transform spawn = enumerator.Current;
                BuildingCharacter buildingCharacter = SpawnVisitor(spawn);
                buildingCharacter.CheerAnimation();
            }
        }
        
        _lightOverview.gameObject.SetActive(false);
        _lightShow.gameObject.SetActive(true);
    }
    #endregion

    protected override void Awake() {
        base.Awake();
        IsEnabled = true;
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        // Keeps the arena inactive until Show activates it.
        gameObject.SetActive(false);
    }

    void MouseWheel(float wheelFactor) {
        // Negative wheel input turns left; zero or positive turns right.
        if (wheelFactor < 0) {
            RotateLeft();
        } else {
            RotateRight();
        }
    }

    // Update is called once per frame
    void Update() {
        // Runs only while a rotation step is in progress.
        if (rotationTimer < rotationTime) {
            Carousel.transform.localEulerAngles = new Vector3(
                0,
                rotationCurve.Evaluate(rotationTimer),
                0);
            // The timer advances after evaluating, so the first frame of a step uses the curve's
            // start angle.
            rotationTimer += Time.deltaTime;
            if (rotationTimer >= rotationTime) {
                // Once the step ends, snaps to the curve's exact end value instead of the last
                // frame's partial angle, and saves it for the next SpawnActors.
                Carousel.transform.localEulerAngles = carouselRotationRemembered = new Vector3(
                    0,
                    rotationCurve.Evaluate(rotationTime),
                    0);
                // Replays the podium rise from its start for the newly selected actor.
                Podium.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
                Podium.gameObject.GetComponent<TweenPosition>().enabled = true;
                Podium.gameObject.GetComponent<TweenPosition>().PlayForward();
                // A coroutine can't be started on an inactive object.
                if (gameObject.activeSelf) {
                    StartCoroutine(PlayActorHappyAnim());
                }
            }
            // Refreshes actor shading each frame while the carousel moves.
            UpdateActors();
        } else if (CurrentActor != null) {
            // Keeps the current actor standing on the podium as its tween raises it.
            CurrentActor.transform.localPosition = new Vector3(
                CurrentActor.transform.localPosition.x, 
                Podium.transform.localPosition.y + 0.15f, 
                CurrentActor.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Shades each actor by horizontal distance from the podium. Distance 0.4 gives 1 - 0.3 = 0.7.
    /// Distance 1 gives 0.25, which is raised to the 0.4 floor.
    /// </summary>
    void UpdateActors() {
        foreach (BuildingCharacter actor in actors) {
            if (actor != CurrentActor) {
                CurrentActor.transform.localPosition = new Vector3(CurrentActor.transform.localPosition.x, 0, CurrentActor.transform.localPosition.z);
            }

            // Fade to black with distance
            float distance = Vector2.Distance(
                new Vector2(actor.transform.position.x, actor.transform.position.z),
                new Vector2(Podium.transform.position.x, Podium.transform.position.z));
            // The same distance sets the audio source's 2D-to-3D blend.
            actor.GetComponent<AudioSource>().spatialBlend = distance;
            float colorValue = Mathf.Clamp01(1.0f - distance * 0.75f);
            colorValue = Mathf.Clamp(colorValue, 0.4f, 1.0f);
            actor.CharacterModel.GetComponent<Renderer>().material.SetColor(
                "_ColorOverlay",
                new Color(colorValue, colorValue, colorValue, 1));
        }
    }

    /// <summary>
    /// Waits for the podium tween's duration, then cross-fades the current actor into "Happy".
    /// </summary>
    IEnumerator PlayActorHappyAnim() {
        // Spin actor after pedestal is rotated
        if (CurrentActor != null && Podium != null) {
            yield return new WaitForSeconds(Podium.gameObject.GetComponent<TweenPosition>().duration);
            CurrentActor.gameObject.GetComponent<Animator>().CrossFade("Happy", 0.05f);
        }
    }
    
    /// <summary>
    /// Walks backward and skips entries Unity already reports as null, then empties the list.
    /// </summary>
    void RemoveActors() {
        for (int i = actors.Count-1; i >= 0; i--) {
            if (actors[i] != null) {
                actors[i].Remove();
            }
        }
        actors.Clear();
    }
    
    void RemoveVisitors() {
        if (Instance._instantiatedVisitors == null) {
            return;
        }
        
        foreach (BuildingCharacter buildingCharacter in Instance._instantiatedVisitors) {
            // Destroys the visitors' GameObjects. The list is cleared afterward, so a second call
            // does nothing.
            Destroy(buildingCharacter.gameObject);
        }
        _instantiatedVisitors.Clear();
    }

    /// <summary>
    /// Sets the podium tween back to its start and disables it. The current actor drops to local y
    /// 0 so it rides the carousel with the rest.
    /// </summary>
    void ResetPodium() {
        Podium.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
        Podium.gameObject.GetComponent<TweenPosition>().enabled = false;
        if (CurrentActor != null) {
            CurrentActor.transform.localPosition = new Vector3(
                CurrentActor.transform.localPosition.x, 
                0, 
                CurrentActor.transform.localPosition.z);
        }
    }
    
    void SpawnActors() {
        // Zeroes the carousel's rotation first, so actor positions are computed around an
        // unrotated carousel.
        Carousel.transform.localEulerAngles = new Vector3(0, 0, 0);

        int arenaLayer = LayerMask.NameToLayer("Arena");
        // Keeps the first model found for each animal Type, so each type appears once. The artist
        // list below does the same.
        List<CircusCharacterModel> models1 = new List<CircusCharacterModel>();
        foreach (CircusCharacterModel animal in CircusCharacterManager.AllModels) {
            if (animal is AnimalModel && models1.Find(a => a.Type == animal.Type) == null) {
                models1.Add(animal);
            }    
        }
        List<CircusCharacterModel> models2 = new List<CircusCharacterModel>();
        foreach (CircusCharacterModel artist in CircusCharacterManager.AllModels) {
            if (artist is ArtistModel && models2.Find(a => a.Type == artist.Type) == null) {
                models2.Add(artist);
            }
        }
                
        // Animals take the first slots and artists continue the same counter j, so both share one
        // ring.
        int modelsCount = models1.Count + models2.Count;
        int j = 0;
        
        // Animals
        foreach (CircusCharacterModel model in models1) {
            // Loads the prefab by type name and parents it to the carousel so it turns with it.
            // Movement and navigation are switched off below.
            GameObject actor = (GameObject) Instantiate((GameObject) Resources.Load("Character/Animal_" + model.Type), Carousel.transform.position, Quaternion.Euler(0, 0, 0));
            actor.transform.parent = Instance.Carousel;
            actor.transform.localPosition = Vector3.zero;
            actor.GetComponent<BuildingCharacter>().enabled = false;
            actor.GetComponent<NavMeshAgent>().enabled = false;
            actor.GetComponent<BuildingCharacter>().SetupShadow(true, 13, 32);
            actor.GetComponent<BuildingCharacter>().ConnectedCircusCharacter = model;
            // Fraction of the full circle for this slot. With 4 models, j = 1 gives t = 0.25, an
            // angle of 90 degrees, at radius half the carousel's x scale.
            float t = 1.0f / modelsCount * j;
            Vector2 position = new Vector2(
                (Carousel.transform.localScale.x/2.0f) * Mathf.Cos(t * 2 * Mathf.PI),
                (Carousel.transform.localScale.x/2.0f) * Mathf.Sin(t * 2 * Mathf.PI)
            );
            actor.transform.position = Carousel.transform.position + new Vector3(position.x, 0, position.y);
            // Faces the actor toward the centre, then turns it 180 degrees so it faces outward.
            actor.transform.LookAt(Carousel.transform.position);
            actor.transform.localEulerAngles = new Vector3(0, actor.transform.localEulerAngles.y + 180, 0);
            j++;
            actors.Add(actor.GetComponent<BuildingCharacter>());
            
            actor.SetLayerRecursively(arenaLayer);
        }
        
        // Artists
        foreach (CircusCharacterModel model in models2) {
            GameObject actor = (GameObject) Instantiate((GameObject) Resources.Load("Character/Artist_" + model.Type), Carousel.transform.position, Quaternion.Euler(0, 0, 0));
            actor.transform.parent = Instance.Carousel;
            actor.transform.localPosition = Vector3.zero;
            actor.GetComponent<BuildingCharacter>().enabled = false;
            actor.GetComponent<NavMeshAgent>().enabled = false;
            actor.GetComponent<BuildingCharacter>().SetupShadow(true, 13, 32);
            actor.GetComponent<BuildingCharacter>().ConnectedCircusCharacter = model;
            float t = 1.0f / modelsCount * j;
            Vector2 position = new Vector2(
                (Carousel.transform.localScale.x/2.0f) * Mathf.Cos(t * 2 * Mathf.PI),
                (Carousel.transform.localScale.x/2.0f) * Mathf.Sin(t * 2 * Mathf.PI)
            );
            actor.transform.position = Carousel.transform.position + new Vector3(position.x, 0, position.y);
            actor.transform.LookAt(Carousel.transform.position);
            actor.transform.localEulerAngles = new Vector3(0, actor.transform.localEulerAngles.y + 180, 0);
            j++;
            actors.Add(actor.GetComponent<BuildingCharacter>());
            
            actor.SetLayerRecursively(arenaLayer);
        }
        
        
        rotationAngleStep = 360f / modelsCount;
        // A changed roster restarts at 90 degrees and key 0, because the saved angle no longer
        // matches a slot.
        if (modelsCount != actorCountRemembered) {
            carouselRotationRemembered = new Vector3(0, 90, 0);
            currentActorKey = 0;
        }
        actorCountRemembered = modelsCount;
        // Falls back to the first actor if the saved key is out of range.
        CurrentActor = currentActorKey < actors.Count
            ? actors[currentActorKey]
            : actors[0];
        
        // Update UI
        GameManager.GetGUIElement<GUICircusOverview>().UpdateData(CurrentActor.ConnectedCircusCharacter);
        
        // Restores the saved angle only after every actor has been placed.
        Carousel.transform.localEulerAngles = carouselRotationRemembered;

        Podium.gameObject.GetComponent<TweenPosition>().ResetToBeginning();
        Podium.gameObject.GetComponent<TweenPosition>().enabled = true;
        Podium.gameObject.GetComponent<TweenPosition>().PlayForward();
        // Applies distance shading once, since Update shades only while rotating.
        UpdateActors();
    }
    
    /// <summary>
    /// Picks a visitor prefab index from a weighted pool: 25 entries from {0, 3}, 50 from {1, 2}
    /// and 100 from {4, 5}. Indices 4 and 5 therefore come up about 100 of 175 times. The pool is
    /// shuffled, then one entry is drawn at random.
    /// </summary>
    BuildingCharacter SpawnVisitor(Transform spawnPoint)
    {
        Random.seed = Random.Range(0, DateTime.Now.Millisecond);
        List<int> termByRow1 = new List<int> { 0, 3, };
        List<int> termByRow2 = new List<int> { 1, 2, };
        List<int> termByRow3 = new List<int> { 4, 5, };
        const int prob1Count = 25;
        const int prob2Count = 50;
        const int prob3Count = 100;
        List<int> visitorTypesTotal = new List<int>();
        for (int l = 0; l < prob1Count; l++)
        {
            visitorTypesTotal.Add(termByRow1[UnityEngine.Random.Range(0, termByRow1.Count)]);
        }
        for (int l = 0; l < prob2Count; l++)
        {
            visitorTypesTotal.Add(termByRow2[UnityEngine.Random.Range(0, termByRow1.Count)]);
        }
        for (int l = 0; l < prob3Count; l++)
        {
            visitorTypesTotal.Add(termByRow3[UnityEngine.Random.Range(0, termByRow1.Count)]);
        }
        visitorTypesTotal = visitorTypesTotal.OrderBy(x => UnityEngine.Random.value).ToList();
        int num = visitorTypesTotal[UnityEngine.Random.Range(0, visitorTypesTotal.Count)];
        // The drawn number indexes the visitor manager's prefab array directly.
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(VisitorManager.instance.characterPrefabs[num]);
        BuildingCharacter component = gameObject.GetComponent<BuildingCharacter>();
        // The current visitor count serves as the id, and the texture variant is chosen at random.
        component.Initialize(_instantiatedVisitors.Count, null, null, true, false, false, UnityEngine.Random.Range(0, component.Textures.Count));
        component.transform.position = spawnPoint.position;
        component.transform.rotation = spawnPoint.rotation;
        // Stops the visitor where it was placed and greys it with a 0.5 overlay.
        component.Stop();
        component.CharacterMeshRenderer.material.SetColor("_ColorOverlay", new Color(0.5f, 0.5f, 0.5f, 1f));
        this._instantiatedVisitors.Add(component);
        
        gameObject.SetLayerRecursively(LayerMask.NameToLayer("Arena"));
        
        return component;
    }

    /// <summary>
    /// Loops until stopped, cheering a random visitor then waiting a random 0 to 1 seconds.
    /// Exceptions from a cheer call are caught, so the loop keeps running until OnShowStart or
    /// OnShowEnd stops it.
    /// </summary>
    IEnumerator WhileShow()
    {
        while (true)
        {
            try
            {
                int index = Random.Range(0, _instantiatedVisitors.Count);
                if (index < _instantiatedVisitors.Count && _instantiatedVisitors[index] != null)
                {
                    _instantiatedVisitors[Random.Range(0, _instantiatedVisitors.Count)].CheerAnimation();
                }
            }
            catch{}
            yield return new WaitForSeconds(Random.Range(0, 1.0f));
        }
    }
}
