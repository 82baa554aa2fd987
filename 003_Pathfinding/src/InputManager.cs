/*
 * Turns mouse and keyboard input into game actions. Each frame after binding, a mouse press
 * raycasts from the camera through the click mask and sends a ClickDown message to each hit
 * collider, nearest first. The matching release sends the Up message to the colliders recorded at
 * the press. Receivers can call StopClickEventPropagation to halt either chain. In the game view,
 * keys read from the registry and screen-edge scrolling drive the camera, hero selection,
 * construction menus, the game menu and pause, and some debug cheat combos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;


public class InputManager : Manager, IInputService
{
    [SerializeField]
    private Texture2D roomPowerToggleCursorTexture;
    #region Room switch duration
    [SerializeField]
    private float roomSwitchCooldown;
    [SerializeField]
    private float heroSwitchToFocusTime;
    #endregion
    #region Selector element
    [SerializeField]
    private GameObject selectorCornerDL;
    [SerializeField]
    private GameObject selectorCornerDR;
    [SerializeField]
    private GameObject selectorCornerUL;
    [SerializeField]
    private GameObject selectorCornerUR;
    [SerializeField]
    private float roomSwitchMaxDist; // distance after which room switch is no long available
    [SerializeField]
    private float camOffsetMinValue;

    [SerializeField]
    private LayerMask mouseClickLayerMask;

    [SerializeField]
    private float edgeScrollingBordersWidth;
    #endregion

    /// <summary>
    /// Raised by SetInputMode after the new mode is stored; it carries no arguments, so handlers
    /// call GetInputMode.
    /// </summary>
    public event InputModeSelectedEventHandler OnInputModeSelected;

    [SerializeField]
    private bool debug;

    private readonly StaticString registryMoveCameraUpKey = "Options/Controls/MoveCameraUp";
    private readonly StaticString registryMoveCameraDownKey = "Options/Controls/MoveCameraDown";
    private readonly StaticString registryMoveCameraLeftKey = "Options/Controls/MoveCameraLeft";
    private readonly StaticString registryMoveCameraRightKey = "Options/Controls/MoveCameraRight";
    private readonly StaticString registrySelectHero1Key = "Options/Controls/SelectHero1";
    private readonly StaticString registrySelectHero2Key = "Options/Controls/SelectHero2";
    private readonly StaticString registrySelectHero3Key = "Options/Controls/SelectHero3";
    private readonly StaticString registrySelectHero4Key = "Options/Controls/SelectHero4";
    private readonly StaticString registryFocusCrystalKey = "Options/Controls/FocusCrystal";
    private readonly StaticString registryMajorModuleMenuKey = "Options/Controls/MajorModuleMenu";
    private readonly StaticString registryMinorModuleSupportMenuKey = "Options/Controls/MinorModuleSupportMenu";
    private readonly StaticString registryMinorModuleOffenseMenuKey = "Options/Controls/MinorModuleOffenseMenu";
    private readonly StaticString registryMinorModuleDebuffMenuKey = "Options/Controls/MinorModuleDebuffMenu";
    private readonly StaticString registryGameMenuKey = "Options/Controls/GameMenu";
    private readonly StaticString registryGamePauseKey = "Options/Controls/GamePause";
    private readonly StaticString registryRoomPowerToggleKey = "Options/Controls/RoomPowerToggle";
    private readonly StaticString registryMultipleModuleConstructionsToggleKey = "Options/Controls/MultipleModuleConstructionsToggle";
    private readonly StaticString registryHeroHealKey = "Options/Controls/HeroHeal";

    private bool manageMode;
    private bool previousManageMode;

    private string heroSwitchButtonName;
    private float heroSwitchDuration;

    #region Controller input temp vars
    private bool previousDPadLeftInput;
    private bool previousDPadRightInput;
    private bool previousDPadDownInput;
    private bool previousDPadUpInput;
    #endregion

    #region UI manager
    private HeroListPanel heroListPanel;
    private ControllerManagePanel managePanel;
    #endregion

    #region Needed manager
    private IGameCameraService gameCameraManager;
    private IGameResolutionService gameResolutionManager;
    private IGameEventService gameEventManager;
    private IViewService viewManager;
    private IGameControlService gameControlManager;
    #endregion

    /// <summary>
    /// Chooses the keyboard branch of Update; only MouseKeyboard has handlers there, and other
    /// modes do nothing.
    /// </summary>
    private InputMode mode;

    /// <summary>
    /// Set last in BindServices; until then Update returns at once, because it uses the bound
    /// services.
    /// </summary>
    private bool isServiceReady = false;

    /// <summary>
    /// Cleared at the start of each click dispatch, set by StopClickEventPropagation, and checked
    /// after each SendMessage.
    /// </summary>
    private bool stopClickEventPropagation;

    /// <summary>
    /// Turned on in BindServices; turning it off stops screen-edge scrolling only, not key
    /// scrolling.
    /// </summary>
    public bool EdgeScrollingEnabled { get; set; }

    /// <summary>
    /// Colliders hit by the pending left press, nearest first. The list is replaced on each press
    /// and set to null once the release is dispatched.
    /// </summary>
    [NonSerialized]
    private List<ClickDownInfo> leftClickInfos;

    /// <summary>
    /// Returns the live list, not a copy, so it is null when no left press is pending; the right
    /// and middle properties work the same way.
    /// </summary>
    public List<ClickDownInfo> LeftClickInfos
    {
        get
        {
            return this.leftClickInfos;
        }
    }

    [NonSerialized]
    private List<ClickDownInfo> rightClickInfos;

    public List<ClickDownInfo> RightClickInfos
    {
        get
        {
            return this.rightClickInfos;
        }
    }

    [NonSerialized]
    private List<ClickDownInfo> middleClickInfos;

    public List<ClickDownInfo> MiddleClickInfos
    {
        get
        {
            return this.middleClickInfos;
        }
    }

    /// <summary>
    /// Waits for the base binding, then for each dependency in the order below, with each callback
    /// storing its service. Only after all are bound does it enable edge scrolling, subscribe to
    /// in-game clicks, register itself as IInputService and mark itself ready.
    /// </summary>
    public override IEnumerator BindServices()
    {
        yield return base.BindServices();

        // Waiting dependencies
        this.SetLastError(0, "Waiting for service dependencies...");

        yield return base.BindService<IGameCameraService>(service =>
        {
            this.gameCameraManager = service;
        });
        yield return base.BindService<IGameResolutionService>(service => this.gameResolutionManager = service);
        yield return base.BindService<IGameEventService>(service => this.gameEventManager = service);
        yield return base.BindService<IViewService>(service => this.viewManager = service);
        yield return base.BindService<IGameControlService>(service => this.gameControlManager = service);

        this.EdgeScrollingEnabled = true;

        // Lets a right click cancel room power toggle mode; see OnInGameClickDown.
        this.gameEventManager.OnInGameClickDown += OnInGameClickDown;

        Services.AddService<IInputService>(this);

        isServiceReady = true;
        yield break;
    }

    /// <summary>
    /// The mode is stored before the event is raised, so listeners that call GetInputMode see the
    /// new value.
    /// </summary>
    public void SetInputMode(InputMode mode)
    {
        this.mode = mode;

        if (this.OnInputModeSelected != null)
        {
            this.OnInputModeSelected();
        }
    }

    public InputMode GetInputMode()
    {
        return this.mode;
    }

    /// <summary>
    /// Dispatches a press. It collects every collider on the mouse ray within mouseClickLayerMask
    /// and stores one ClickDownInfo per hit into the given field, so the release can reach the same
    /// colliders. It then sends eventName to each collider until a receiver stops propagation. The
    /// ref parameter lets Update pass whichever per-button field should be replaced.
    /// </summary>
    private void TriggerClickDownEvent(string eventName, ref List<ClickDownInfo> clickInfosContainer)
    {
        this.stopClickEventPropagation = false;
        // Sorting by distance makes dispatch run nearest first, since RaycastAll returns hits in
        // no set order.
        var hits = Physics.RaycastAll(this.gameCameraManager.ScreenPointToRay(Input.mousePosition), Mathf.Infinity, (int)this.mouseClickLayerMask)
          .OrderBy(hitInfo => hitInfo.distance)
          .ToArray();

        if (this.debug)
        {
            Diagnostics.LogWarning("{0} > {1} hits", eventName, hits.Length);
        }

        // A fresh list replaces the field. With no hits it stays empty rather than null, so the
        // release still runs and sends nothing.
        clickInfosContainer = new List<ClickDownInfo>();
        var i = 0;

        ClickDownInfo clickInfo;
        // The whole list is built before any message is sent, so it keeps every hit even when
        // propagation stops early.
        foreach (var hitInfo in hits)
        {
            clickInfo = new ClickDownInfo(
              hitInfo.collider,
              hitInfo.point,
              i,
              hits.Length
            );

            clickInfosContainer.Add(clickInfo);
        }

        foreach (var info in clickInfosContainer)
        {
            if (this.debug)
            {
                Diagnostics.Log("{0}@{1}={2} @{3}", eventName, i, info.HitCollider.name, info.WorldPosition);
            }

            // With DontRequireReceiver, colliders that have no handler for eventName are passed
            // over without error.
            info.HitCollider.SendMessage(
              eventName,
              info,
              SendMessageOptions.DontRequireReceiver);

            i++;

            // Checked after sending, so the receiver that stops propagation still gets the event
            // and only farther colliders are skipped.
            if (this.stopClickEventPropagation)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Dispatches a release to the colliders recorded at the press, not to whatever is under the
    /// mouse now. Each record is wrapped in a ClickUpInfo with the drag state, until a receiver
    /// stops propagation; the field is then cleared.
    /// </summary>
    private void TriggerClickUpEvent(string eventName, ref List<ClickDownInfo> clickInfosContainer)
    {
        if (this.debug)
        {
            Diagnostics.LogWarning("{0} > {1} hits", eventName, clickInfosContainer.Count);
        }

        this.stopClickEventPropagation = false;

        var dragSupport = SingletonManager.Get<CameraDragSupport>(true);
        // Read once before the loop, so every receiver of this release sees the same drag state.
        bool wasDragging = dragSupport.IsDragging;

        foreach (var info in clickInfosContainer)
        {
            // Colliders destroyed since the press compare equal to null through Unity's overloaded
            // operator and are skipped.
            if (info.HitCollider != null)
            {
                if (this.debug)
                {
                    Diagnostics.Log("{0}@{1}={2}", eventName, info.Index, info.HitCollider.name);
                }

                info.HitCollider.SendMessage(
                  eventName,
                  new ClickUpInfo(info, wasDragging),
                  SendMessageOptions.DontRequireReceiver);

                if (this.stopClickEventPropagation)
                {
                    break;
                }
            }
        }


        // With the field null, Update ignores later releases of this button until a new press is
        // recorded.
        clickInfosContainer = null;
    }

    /// <summary>
    /// Meant to be called by a receiver while it handles a click message; it affects only the
    /// dispatch in progress, because each dispatch clears the flag first.
    /// </summary>
    public void StopClickEventPropagation()
    {
        if (this.debug)
        {
            Diagnostics.LogWarning("StopClickEventPropagation");
        }

        this.stopClickEventPropagation = true;
    }

    /// <summary>
    /// Once bound, click dispatch runs every frame in any view. Keyboard and edge-scroll handling
    /// runs only in GameView, with a dungeon that exists and whose game is not over.
    /// </summary>
    private void Update()
    {
        if (!this.isServiceReady)
        {
            return;
        }

        // ne pas propager le clic si la souris survole l'interface de jeu
        bool shouldPropagate = !AgeManager.IsMouseCovered;
        if (shouldPropagate)
        {
            if (Input.GetMouseButtonDown(0))
            {
                TriggerClickDownEvent("OnLeftClickDown", ref leftClickInfos);
            }

            if (Input.GetMouseButtonDown(1))
            {
                TriggerClickDownEvent("OnRightClickDown", ref rightClickInfos);
            }

            if (Input.GetMouseButtonDown(2))
            {
                TriggerClickDownEvent("OnMiddleClickDown", ref middleClickInfos);
            }
        }

        // Releases are not gated by UI cover, so a press made over the world still gets its
        // release if the pointer has moved onto the UI. The null check skips releases that have no
        // recorded press.
        if (Input.GetMouseButtonUp(0) && this.leftClickInfos != null)
        {
            TriggerClickUpEvent("OnLeftClickUp", ref leftClickInfos);
        }

        if (Input.GetMouseButtonUp(1) && this.rightClickInfos != null)
        {
            TriggerClickUpEvent("OnRightClickUp", ref rightClickInfos);
        }

        if (Input.GetMouseButtonUp(2) && this.middleClickInfos != null)
        {
            TriggerClickUpEvent("OnMiddleClickUp", ref middleClickInfos);
        }

        if (this.viewManager.CurrentView is OutGameView)
        {
        }
        else if (this.viewManager.CurrentView is GameView)
        {
            Dungeon dungeon = SingletonManager.Get<Dungeon>(false);
            // Ends this frame's keyboard work when there is no dungeon or the game is over; click
            // dispatch above has already run.
            if (dungeon == null || dungeon.IsGameOver)
            {
                return;
            }


            // Panels are looked up once and cached; the lookup repeats only while the cached value
            // is null.
            if (this.heroListPanel == null)
            {
                this.heroListPanel = SingletonManager.Get<HeroListPanel>(true);
            }

            if (this.managePanel == null)
            {
                this.managePanel = SingletonManager.Get<ControllerManagePanel>(true);
            }

            switch (this.mode)
            {
                case InputMode.MouseKeyboard:

                    // Acting on both down and up makes this a hold: room power toggle mode stays
                    // on only while the bound key is held. Multiple module constructions below
                    // works the same way.
                    if (GetControlKeyDown(this.registryRoomPowerToggleKey))
                    {
                        this.gameControlManager.SetRoomPowerToggleMode(true);
                    }
                    else if (GetControlKeyUp(this.registryRoomPowerToggleKey))
                    {
                        this.gameControlManager.SetRoomPowerToggleMode(false);
                    }

                    if (GetControlKeyDown(this.registryMultipleModuleConstructionsToggleKey))
                    {
                        this.gameControlManager.MultipleModuleConstructionsMode = true;
                    }
                    else if (GetControlKeyUp(this.registryMultipleModuleConstructionsToggleKey))
                    {
                        this.gameControlManager.MultipleModuleConstructionsMode = false;
                    }

                    /* INPUTS CLAVIER **/
                    if (GetControlKey(this.registryMoveCameraUpKey))
                    {
                        // Up and Down form an else-if pair, so with both held only the Up branch
                        // runs; Left and Right below work the same way. The direction vectors
                        // match those of edge scrolling, so a key and the screen edge on the same
                        // side move the camera alike.
                        this.gameCameraManager.MoveToward(Vector3.back);
                    }
                    else if (GetControlKey(this.registryMoveCameraDownKey))
                    {
                        this.gameCameraManager.MoveToward(Vector3.forward);
                    }

                    if (GetControlKey(this.registryMoveCameraLeftKey))
                    {
                        this.gameCameraManager.MoveToward(Vector3.right);
                    }
                    else if (GetControlKey(this.registryMoveCameraRightKey))
                    {
                        this.gameCameraManager.MoveToward(Vector3.left);
                    }

                    // Edge scrolling is skipped while the pointer is over the UI or the camera is
                    // being dragged.
                    if (this.EdgeScrollingEnabled && !AgeManager.IsMouseCovered && !SingletonManager.Get<CameraDragSupport>(true).IsDragging)
                    {
                        Vector2 mousePosition = this.gameCameraManager.GetGameMousePosition();
                        GameResolution resolution = this.gameResolutionManager.CurrentResolution;

                        // With a border of 10 and a width of 1920, x of 5 moves toward
                        // Vector3.right and x of 1915 (at least 1910) moves toward Vector3.left;
                        // anything between does nothing. The y axis works the same way against the
                        // height.
                        if (mousePosition.x <= edgeScrollingBordersWidth)
                        {
                            this.gameCameraManager.MoveToward(Vector3.right);
                        }
                        else if (mousePosition.x >= resolution.Width - edgeScrollingBordersWidth)
                        {
                            this.gameCameraManager.MoveToward(Vector3.left);
                        }

                        if (mousePosition.y <= edgeScrollingBordersWidth)
                        {
                            this.gameCameraManager.MoveToward(Vector3.forward);
                        }
                        else if (mousePosition.y >= resolution.Height - edgeScrollingBordersWidth)
                        {
                            this.gameCameraManager.MoveToward(Vector3.back);
                        }
                    }

                    if (GetControlKeyDown(this.registryFocusCrystalKey))
                    {
                        this.gameCameraManager.Focus(dungeon.StartRoom.CenterPosition);
                    }

                    // The Count guards keep each index in range. The else-if chain selects at most
                    // one hero per frame, and the lowest-numbered key pressed wins.
                    if (Hero.ActiveRecruitedHeroes.Count >= 1 && GetControlKeyDown(this.registrySelectHero1Key))
                    {
                        Hero.ActiveRecruitedHeroes[0].Select(true);
                    }
                    else if (Hero.ActiveRecruitedHeroes.Count >= 2 && GetControlKeyDown(this.registrySelectHero2Key))
                    {
                        Hero.ActiveRecruitedHeroes[1].Select(true);
                    }
                    else if (Hero.ActiveRecruitedHeroes.Count >= 3 && GetControlKeyDown(this.registrySelectHero3Key))
                    {
                        Hero.ActiveRecruitedHeroes[2].Select(true);
                    }
                    else if (Hero.ActiveRecruitedHeroes.Count >= 4 && GetControlKeyDown(this.registrySelectHero4Key))
                    {
                        Hero.ActiveRecruitedHeroes[3].Select(true);
                    }

                    // Indices 0 to 3 pair with the major, support, offense and debuff keys; at
                    // most one category toggles per frame.
                    if (GetControlKeyDown(this.registryMajorModuleMenuKey))
                    {
                        SingletonManager.Get<ConstructionPanel>(true).ToggleCategoryByIndex(0);
                    }
                    else if (GetControlKeyDown(this.registryMinorModuleSupportMenuKey))
                    {
                        SingletonManager.Get<ConstructionPanel>(true).ToggleCategoryByIndex(1);
                    }
                    else if (GetControlKeyDown(this.registryMinorModuleOffenseMenuKey))
                    {
                        SingletonManager.Get<ConstructionPanel>(true).ToggleCategoryByIndex(2);
                    }
                    else if (GetControlKeyDown(this.registryMinorModuleDebuffMenuKey))
                    {
                        SingletonManager.Get<ConstructionPanel>(true).ToggleCategoryByIndex(3);
                    }

                    // The menu key is ignored while the options or requester panel is open, and
                    // the pause key below is ignored while the game menu is open.
                    if (GetControlKeyDown(this.registryGameMenuKey) && !SingletonManager.Get<OptionsPanel>(true).IsVisible && !SingletonManager.Get<RequesterPanel>(true).IsVisible)
                    {
                        SingletonManager.Get<GameMenuPanel>(true).ToggleVisibility(false);
                    }

                    if (GetControlKeyDown(this.registryGamePauseKey) && !SingletonManager.Get<GameMenuPanel>(true).IsVisible)
                    {
                        this.gameControlManager.ToggleGamePause();
                    }

                    if (GetControlKeyDown(this.registryHeroHealKey) && Hero.SelectedHero != null)
                    {
                        Hero.SelectedHero.Heal();
                    }

                    #region Cheats !

                    // Debug combos: with G, F and X all held, F1 to F6 trigger the actions below.
                    // F1/F2 and F3 to F6 are separate chains, so one from each can fire in the
                    // same frame.
                    if (Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.X))
                    {
                        if (Input.GetKeyDown(KeyCode.F1))
                        {
                            Diagnostics.Log("CHEAT resources");
                            dungeon.AddFood(1000f, true);
                            dungeon.AddIndustry(1000f, true);
                            dungeon.AddDust(1000f, true);
                            dungeon.AddScience(1000f, true);

                        }
                        else if (Input.GetKeyDown(KeyCode.F2))
                        {
                            Diagnostics.Log("CHEAT kill them all");
                            // Kill all mobs
                            while (Mob.ActiveMobs.Count > 0)
                            {
                                // Each pass hits the first active mob for ten times its current
                                // health, passing the first recruited hero's position. The loop
                                // repeats until the active list is empty, and First() needs at
                                // least one recruited hero.
                                Mob mob = Mob.ActiveMobs.First();
                                mob.HealthCpnt.Hit(new AttackInfo(10f * mob.HealthCpnt.GetHealth(), Hero.ActiveRecruitedHeroes.First().transform.position));
                            }


                        }

                        if (Input.GetKeyDown(KeyCode.F3))
                        {
                            Diagnostics.Log("CHEAT invincible heroes");

                            foreach (Hero hero in Hero.ActiveRecruitedHeroes)
                            {
                                hero.HealthCpnt.IsInvincible = true;
                            }

                        }
                        else if (Input.GetKeyDown(KeyCode.F4))
                        {
                            Diagnostics.Log("CHEAT vincible heroes");

                            foreach (Hero hero in Hero.ActiveRecruitedHeroes)
                            {
                                hero.HealthCpnt.IsInvincible = false;
                            }

                        }
                        else if (Input.GetKeyDown(KeyCode.F5))
                        {
                            Diagnostics.Log("CHEAT Time x2");
                            // F5 and F6 double and halve the global time scale. For example,
                            // starting from 1, pressing F5 twice gives 4, and pressing F6 once
                            // after that gives 2.
                            UnityEngine.Time.timeScale *= 2f;
                        }
                        else if (Input.GetKeyDown(KeyCode.F6))
                        {
                            Diagnostics.Log("CHEAT Time /2");
                            UnityEngine.Time.timeScale /= 2f;
                        }
                    }

                    #endregion cheats !

                    break;
            }
        }

    }

    /// <summary>
    /// Get key press from registry
    /// </summary>
    private bool GetControlKey(StaticString registryControlKey)
    {
        // A control can bind several keys. The registry value is split on spaces, each name is
        // parsed as a KeyCode, and the control counts as held if any of those keys is held. For
        // example, a value of "W UpArrow" answers to either key. GetControlKeyDown and
        // GetControlKeyUp below do the same for press and release.
        string[] controls = this.GetControlsFromKey(registryControlKey);

        foreach (string control in controls)
        {
            if (Input.GetKey(Utilities.ToEnum<KeyCode>(control)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get key down from registry
    /// </summary>
    private bool GetControlKeyDown(StaticString registryControlKey)
    {
        string[] controls = this.GetControlsFromKey(registryControlKey);

        foreach (string control in controls)
        {
            if (Input.GetKeyDown(Utilities.ToEnum<KeyCode>(control)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Get key up from registry
    /// </summary>
    private bool GetControlKeyUp(StaticString registryControlKey)
    {
        string[] controls = this.GetControlsFromKey(registryControlKey);

        foreach (string control in controls)
        {
            if (Input.GetKeyUp(Utilities.ToEnum<KeyCode>(control)))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The registry is read on every call, so a rebinding takes effect on the next frame.
    /// </summary>
    private string[] GetControlsFromKey(StaticString registryControlKey)
    {
        return Cyrotor.Unity.Framework.Application.Registry.GetValue(registryControlKey).Split(' ');
    }

    #region InGame events
    /// <summary>
    /// A right click while room power toggle mode is on cancels that mode; other buttons are
    /// ignored here.
    /// </summary>
    private void OnInGameClickDown(MouseButton mouseButton)
    {
        if (gameControlManager.RoomPowerMode && mouseButton == MouseButton.Right)
        {
            gameControlManager.SetRoomPowerToggleMode(false);
        }
    }
    #endregion


}
