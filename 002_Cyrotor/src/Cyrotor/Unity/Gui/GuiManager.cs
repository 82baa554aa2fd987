/*
 * Loads the GUI scene additively, indexes its panels by name, and serves as the GUI service for
 * showing and hiding panels, formatting symbols, changing the cursor and routing cancel, next and
 * previous input. BindServices waits for the camera and runtime services and subscribes to runtime
 * changes; a Created runtime event starts LoadGuiScene. Show and Hide only enqueue requests, and
 * one coroutine drains the queue once no load is in progress, one request per frame. The loading
 * and doPanelOperation fields are shared flags: each is non-null only while its coroutine runs.
 * OnSwitchHighDef tears the scene down and reloads it through the same path.
 */
namespace Cyrotor.Unity.Gui {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;
    using Cyrotor.Unity.Audio;

    [Diagnostics.Tag("Gui")]
    public class GuiManager : Manager, IService, IGuiPanelHelper, IGuiService {
        /// <summary>
        /// Name of the scene loaded additively, and also the name the scene's root GameObject must
        /// have so that LoadGuiScene can find it.
        /// </summary>
        public string GuiScene;

        /// <summary>
        /// Created by InitModal at the end of LoadGuiScene, so the request handlers below expect a
        /// loaded scene.
        /// </summary>
        protected GuiModalManager modalManager;

        [Service]
        private Cyrotor.Unity.View.ICameraService cameraService;
        [Service]
        private Cyrotor.Unity.Runtime.IRuntimeService runtimeService;

        /// <summary>
        /// Pending show and hide requests, handled first in, first out by DoPanelOperationAsync.
        /// </summary>
        private Queue<GuiPanelOperation> panelOperations = new Queue<GuiPanelOperation>();

        /// <summary>
        /// Cache of formatted symbols keyed by symbol name; only successful lookups are stored, so
        /// a missing symbol is searched again on every call.
        /// </summary>
        private Dictionary<string, string> symbolStrings;
        /// <summary>
        /// Shared buffer reused by TryFormatSymbol, which clears it at the start of each call.
        /// </summary>
        private StringBuilder format;

        /// <summary>
        /// Non-null while LoadGuiScene runs; DoPanelOperationAsync waits on it before handling any
        /// request.
        /// </summary>
        private UnityCoroutine loading;
        /// <summary>
        /// Non-null while the queue-draining coroutine runs, so PushPanelOperation starts at most
        /// one.
        /// </summary>
        private UnityCoroutine doPanelOperation;

        /// <summary>
        /// Panels keyed by their GameObject name; it is rebuilt on each scene load and keeps only
        /// the first panel found for each name.
        /// </summary>
        private Dictionary<StaticString, GuiPanel> panels = new Dictionary<StaticString, GuiPanel>();

        private Texture2D defaultCursorTexture;

        public event EventHandler<GuiSceneStateChangedEventArgs> GuiSceneStateChange;

        /// <summary>
        /// Fails rather than throws when called before BindServices has fetched the database.
        /// </summary>
        bool IGuiPanelHelper.TryGetGuiElement(StaticString name, out GuiElement guiElement) {
            if (this.GuiElementDatabase == null) {
                guiElement = null;
                return false;
            }
            return this.GuiElementDatabase.TryGetValue(name, out guiElement);
        }

        /// <summary>
        /// Returns false for a missing element or size, and also when the icon's texture cannot be
        /// found.
        /// </summary>
        bool IGuiPanelHelper.TryGetTextureFromIcon(GuiElement guiElement, StaticString size, out Texture2D texture) {
            if (guiElement == null) {
                texture = null;
                return false;
            }
            if (StaticString.IsNullOrEmpty(size)) {
                texture = null;
                return false;
            }
            texture = global::AgeManager.Instance.FindDynamicTexture(guiElement.Icons[size], false);
            return texture != null;
        }

        public IDatabase<GuiElement> GuiElementDatabase { get; private set; }

        public IGuiPanelHelper GuiPanelHelper {
            get { return this; }
        }

        protected AgeManager AgeManager { get; private set; }

        protected GameObject GuiSceneObject { get; private set; }

        protected GuiPanel[] Panels { get; private set; }

        /// <summary>
        /// Services are bound in order, and the runtime handler is attached only after both are
        /// available, because that handler starts the scene load. The gui service is registered
        /// last, once the symbol cache and buffer exist.
        /// </summary>
        public override IEnumerator BindServices() {
            yield return base.BindServices();

            this.SetLastError(0, "Waiting for service dependencies...");
            yield return this.BindService<Cyrotor.Unity.View.ICameraService>((service) => this.cameraService = service);
            yield return this.BindService<Cyrotor.Unity.Runtime.IRuntimeService>((service) => this.runtimeService = service);

            // Register events
            this.runtimeService.RuntimeChange += new EventHandler<Cyrotor.Unity.Runtime.RuntimeChangeEventArgs>(this.RuntimeService_RuntimeChange);

            // Get databases
            this.GuiElementDatabase = Cyrotor.Unity.Framework.Databases.GetDatabase<GuiElement>(true);

            this.symbolStrings = new Dictionary<string, string>();
            this.format = new StringBuilder();
            this.format.Capacity = 128;

            // Register the gui service.
            Cyrotor.Unity.Framework.Services.AddService<IGuiService>(this);
        }

        public void ChangeCursor(Texture2D cursorTexture, Vector2 cursorHotSpot, CursorMode mode = CursorMode.Auto) {
            Cursor.SetCursor(cursorTexture, cursorHotSpot, mode);
        }

        /// <summary>
        /// The hotspot is the texture's center; for example, a 32x48 texture gets a hotspot of (16,
        /// 24). A null texture gets a zero hotspot.
        /// </summary>
        public void ChangeCursor(Texture2D cursorTexture, CursorMode mode = CursorMode.Auto) {
            if (cursorTexture != null) {
                ChangeCursor(cursorTexture, new Vector2(cursorTexture.width / 2.0f, cursorTexture.height / 2.0f), mode);
            } else {
                ChangeCursor(cursorTexture, Vector2.zero, mode);
            }
        }

        /// <summary>
        /// Uses whatever SetDefaultCursor last stored, which can be null.
        /// </summary>
        public void ChangeCursorToDefault() {
            this.ChangeCursor(this.defaultCursorTexture, CursorMode.Auto);
        }

        public void SetDefaultCursor(Texture2D cursorTexture) {
            this.defaultCursorTexture = cursorTexture;
        }

        /// <summary>
        /// Returns an empty string when the symbol cannot be formatted, and never logs because
        /// TryFormatSymbol runs in silent mode.
        /// </summary>
        public string FormatSymbol(string symbol) {
            string formattedSymbol = string.Empty;
            this.TryFormatSymbol(symbol, out formattedSymbol);
            return formattedSymbol;
        }

        /// <summary>
        /// Returns the first panel assignable to T in the dictionary's enumeration order, or null
        /// if none match.
        /// </summary>
        public T GetGuiPanel<T>() where T : class {
            GuiPanel[] guiPanels;
            if (TryGetGuiPanelByType(typeof(T), out guiPanels) && guiPanels.Length > 0) {
                return guiPanels[0] as T;
            }

            return null;
        }

        public void Hide(StaticString guiScreenName) {
            Diagnostics.Log("[GuiManager] push operation: hide '{0}'", guiScreenName);
            this.PushPanelOperation(false, guiScreenName);
        }

        /// <summary>
        /// Matches the exact runtime type, unlike TryGetGuiPanelByType, which also accepts
        /// subclasses. The hide is queued by the panel's Name.
        /// </summary>
        public void Hide(Type guiPanelType) {
            if (this.panels == null) {
                return;
            }

            GuiPanel panel = this.panels.Values.FirstOrDefault(match => match.GetType() == guiPanelType);
            if (panel != null) {
                // The extra log line is written only for a panel whose type full name is
                // LoadingScreen.
                if (panel.GetType().FullName == "LoadingScreen") {
                    Diagnostics.Log("[GuiManager] push operation: hide<{0}> --> '{1}'", guiPanelType, panel.Name);
                }
                this.PushPanelOperation(false, panel.Name);
            } else {
                Diagnostics.LogWarning("Cannot find the gui panel with type '{0}'.", guiPanelType.ToString());
            }
        }

        /// <summary>
        /// Tries handlers in priority order and stops at the first that handles the request: a
        /// focused key-exclusive control loses focus, then the topmost modal panel, then the
        /// current screen.
        /// </summary>
        public virtual bool HandleCancelRequest() {
            bool handled = false;
            if (!handled) {
                if (this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive) {
                    this.AgeManager.FocusedControl = null;
                    handled = true;
                }
            }

            if (!handled) {
                if (this.modalManager.CurrentModalPanel != null) {
                    if (this.modalManager.CurrentModalPanel.HandleCancelRequest()) {
                        handled = true;
                    }
                }
            }

            if (!handled) {
                if (GuiScreen.CurrentScreen != null) {
                    handled = GuiScreen.CurrentScreen.HandleCancelRequest();
                }
            }

            return handled;
        }

        /// <summary>
        /// Same chain as HandleCancelRequest, except that a focused key-exclusive control only
        /// swallows the request and keeps its focus.
        /// </summary>
        public virtual bool HandleNextRequest() {
            bool handled = false;

            if (!handled) {
                if (this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive) {
                    handled = true;
                }
            }

            if (!handled) {
                if (this.modalManager.CurrentModalPanel != null) {
                    if (this.modalManager.CurrentModalPanel.HandleNextRequest()) {
                        handled = true;
                    }
                }
            }

            if (!handled) {
                if (GuiScreen.CurrentScreen != null) {
                    handled = GuiScreen.CurrentScreen.HandleNextRequest();
                }
            }

            return handled;
        }

        /// <summary>
        /// Same chain as HandleNextRequest: a key-exclusive focus swallows the request, and
        /// otherwise the top modal panel and then the current screen get it.
        /// </summary>
        public virtual bool HandlePreviousRequest() {
            bool handled = false;

            if (!handled) {
                if (this.AgeManager.FocusedControl != null && this.AgeManager.FocusedControl.IsKeyExclusive) {
                    handled = true;
                }
            }

            if (!handled) {
                if (this.modalManager.CurrentModalPanel != null) {
                    if (this.modalManager.CurrentModalPanel.HandlePreviousRequest()) {
                        handled = true;
                    }
                }
            }

            if (!handled) {
                if (GuiScreen.CurrentScreen != null) {
                    handled = GuiScreen.CurrentScreen.HandlePreviousRequest();
                }
            }

            return handled;
        }

        /// <summary>
        /// Requires a current screen. Its name is captured before teardown so that it can be shown
        /// again once the reload finishes.
        /// </summary>
        public void OnSwitchHighDef() {
            if (AgeUtils.HighDefinition) {
                Diagnostics.Log("Restarting the GUI system to high definition");
            } else {
                Diagnostics.Log("Restarting the GUI system to standard definition");
            }

            string currentGuiScreen = GuiScreen.CurrentScreen.Name;

            this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Unloaded);
            GuiScreen.CurrentScreen.Hide(false);

            // Each panel is unloaded before the scene root is destroyed.
            for (int i = 0; i < this.Panels.Length; i++) {
                GuiPanel panel = this.Panels[i];
                panel.Unload();
            }

            Destroy(this.GuiSceneObject);

            // reload the gui scene
            this.loading = UnityCoroutine.StartCoroutine(this, this.LoadGuiScene());
            this.PushPanelOperation(true, currentGuiScreen);
        }

        public void Show(StaticString guiScreenName, params object[] parameters) {
            Diagnostics.Log("-------------------------------------------------------------------- push operation: show '{0}'", guiScreenName);
            this.PushPanelOperation(true, guiScreenName, parameters);
        }

        /// <summary>
        /// Like Hide(Type), this needs an exact type match and logs a warning when no panel
        /// matches.
        /// </summary>
        public void Show(Type guiPanelType, params object[] parameters) {
            if (this.panels == null) {
                return;
            }

            GuiPanel panel = this.panels.Values.FirstOrDefault(match => match.GetType() == guiPanelType);
            if (panel != null) {
                if (panel.GetType().FullName == "LoadingScreen") {
                    Diagnostics.Log("[GuiManager] push operation: show<{0}> --> '{1}'", guiPanelType, panel.Name);
                }
                this.PushPanelOperation(true, panel.Name, parameters);
            } else {
                Diagnostics.LogWarning("Cannot find the gui panel with type '{0}'.", guiPanelType.ToString());
            }
        }

        public bool TryGetGuiPanelByName(StaticString guiPanelName, out GuiPanel guiPanel) {
            if (this.panels == null) {
                guiPanel = null;
                return false;
            }

            return this.panels.TryGetValue(guiPanelName, out guiPanel);
        }

        /// <summary>
        /// Unlike Show and Hide by type, this includes subclasses of the given type. On failure the
        /// array is empty, never null.
        /// </summary>
        public bool TryGetGuiPanelByType(Type type, out GuiPanel[] guiPanels) {
            if (this.panels == null) {
                guiPanels = new GuiPanel[] { };
                return false;
            }

            guiPanels = this.panels.Values.Where(iterator => type.IsAssignableFrom(iterator.GetType())).ToArray();
            return guiPanels.Length > 0;
        }

        /// <summary>
        /// Builds the color key followed by the symbol text, localizing the text when it starts
        /// with '%', and caches the result. An element with an empty symbol string still succeeds
        /// with just the color key. The shared buffer makes this unsafe to call reentrantly.
        /// </summary>
        public bool TryFormatSymbol(string symbol, out string formattedsymbol, bool silent = true) {
            this.format.Length = 0;
            formattedsymbol = string.Empty;

            if (!string.IsNullOrEmpty(symbol)) {
                if (this.symbolStrings.ContainsKey(symbol)) {
                    formattedsymbol = this.symbolStrings[symbol];
                    return true;
                } else {
                    GuiElement guiElement;
                    if (this.GuiElementDatabase.TryGetValue(symbol, out guiElement)) {
                        ExtendedGuiElement extendedGuiElement = guiElement as ExtendedGuiElement;
                        if (extendedGuiElement != null) {
                            AgeUtils.ColorToHexaKey(extendedGuiElement.Color, ref this.format, true);

                            if (string.IsNullOrEmpty(extendedGuiElement.SymbolString)) {
                                Diagnostics.LogWarning("Extented gui element symbol string is null or empty for gui element '{0}'.", extendedGuiElement.Name);
                            } else if (extendedGuiElement.SymbolString[0] == '%') {
                                this.format.Append(AgeLocalizer.Instance.LocalizeString(extendedGuiElement.SymbolString));
                            } else {
                                this.format.Append(extendedGuiElement.SymbolString);
                            }

                            formattedsymbol = this.format.ToString();
                            this.symbolStrings.Add(symbol, formattedsymbol);
                            return true;
                        } else if (!silent) {
                            Diagnostics.LogWarning("Trying to fetch symbol <" + symbol + "> while there is no ExtendedGuiElement in the database");
                        }
                    } else if (!silent) {
                        Diagnostics.LogWarning("Trying to fetch symbol <" + symbol + "> while there is no GuiElement in the database");
                    }
                }
            }
            else if (!silent) {
                Diagnostics.LogWarning("Trying to fetch empty symbol");
            }
            return false;
        }

        /// <summary>
        /// Publishes the manager through the static field that every GuiModalPanel uses to register
        /// itself on show and hide.
        /// </summary>
        protected virtual void InitModal() {
            this.modalManager = new GuiModalManager();
            this.modalManager.Init();
            GuiModalPanel.GuiModalManager = this.modalManager;
        }

        /// <summary>
        /// Each early exit clears loading itself so that queued panel requests are not blocked
        /// forever.
        /// </summary>
        protected virtual IEnumerator LoadGuiScene() {
            if (string.IsNullOrEmpty(this.GuiScene)) {
                this.SetLastError(1, "The gui scene is null or empty.");
                this.loading = null;
                yield break;
            }

            this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Loading);
            // Turned off before the load; the AgeManager found in the scene is then initialized
            // explicitly below.
            global::AgeManager.AutoInit = false;

            this.SetLastError(0, "Loading the gui scene '{0}'...", this.GuiScene);
            AsyncOperation operation = UnityEngine.Application.LoadLevelAdditiveAsync(this.GuiScene);
            if (operation == null) {
                Diagnostics.LogError("The gui scene cannot be loaded");
                this.SetLastError(1, "The gui scene cannot be loaded.");
                this.loading = null;
                yield break;
            }

            // Polls once per frame until the additive load completes.
            while (!operation.isDone) {
                yield return null;
            }

            this.GuiSceneObject = GameObject.Find(this.GuiScene);

            // Keeps retrying every frame, logging an error each time, until a root with the
            // scene's name appears.
            while (this.GuiSceneObject == null) {
                Diagnostics.LogError("The gui root is not properly named / cannot be found");
                yield return null;
                this.GuiSceneObject = GameObject.Find(this.GuiScene);
            }

            this.SetLastError(0, "Binding the gui scene...");
            // The suffix means a later Find by the scene name, such as after OnSwitchHighDef, does
            // not match this root.
            this.GuiSceneObject.name += "(scene: additive, async)";
            this.GuiSceneObject.transform.parent = this.transform;
            this.GuiSceneObject.transform.localPosition = Vector3.zero;
            this.GuiSceneObject.transform.localRotation = Quaternion.identity;

            AgeLocalizer.Instance = new GuiLocalizationProxy();

            this.SetLastError(0, "Retrieving the age manager...");
            this.AgeManager = this.GuiSceneObject.GetComponentInChildren<AgeManager>();
            Diagnostics.Assert(this.AgeManager != null, "Unable to locate the age manager.");
            this.AgeManager.Init();

            this.SetLastError(0, "Retrieving and initializing the gui panels...");
            // A fresh dictionary on each load drops panels from any earlier scene.
            this.panels = new Dictionary<StaticString, GuiPanel>();
            this.Panels = this.GuiSceneObject.GetComponentsInChildren<GuiPanel>();
            for (int i = 0; i < this.Panels.Length; i++) {
                GuiPanel panel = this.Panels[i];
                // A duplicate name is logged and left out of the dictionary, but it is still
                // initialized, hidden and kept in Panels.
                if (this.panels.ContainsKey(panel.name)) {
                    Diagnostics.LogError("Trying to add panel " + panel.name + " while a panel with the same name already exists");
                }
                panel.Initialize();
                panel.IsVisible = false;
                if (!this.panels.ContainsKey(panel.name)) {
                    this.panels.Add(panel.name, panel);
                }
            }

            this.SetLastError(0, "The scene has been loaded.");

            this.SetLastError(0, "Setting up some age proxies...");

            // Sound
            AgeAudio.AgeAudioInterface = new GuiAudioProxy();

            this.InitModal();

            this.OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState.Loaded);
            // Clearing loading lets any waiting DoPanelOperationAsync start handling queued
            // requests.
            this.loading = null;
        }

        /// <summary>
        /// Unloads and releases every panel in Panels, including duplicates; the name dictionary is
        /// left as it is.
        /// </summary>
        protected override void Releasing() {
            base.Releasing();

            if (this.Panels != null) {
                for (int i = 0; i < this.Panels.Length; i++) {
                    this.Panels[i].Unload();
                    this.Panels[i] = null;
                }
                this.Panels = null;
            }
        }

        protected virtual void Update() {
        }

        /// <summary>
        /// Only a Created runtime event starts a load, and only when no load is already running.
        /// </summary>
        private void RuntimeService_RuntimeChange(object sender, Cyrotor.Unity.Runtime.RuntimeChangeEventArgs e) {
            if (e.Action == Cyrotor.Unity.Runtime.RuntimeAction.Created && this.loading == null) {
                this.loading = UnityCoroutine.StartCoroutine(this, this.LoadGuiScene());
                // If the coroutine has already finished by the time StartCoroutine returns, its
                // own reset of loading ran before this assignment, so it is cleared here.
                if (this.loading.IsFinished) {
                    this.loading = null;
                }
            }
        }

        /// <summary>
        /// Always enqueues the request. A draining coroutine is started only if none is running,
        /// because a running one will pick up the new entry.
        /// </summary>
        private void PushPanelOperation(bool show, StaticString guiPanelName, params object[] parameters) {
            this.panelOperations.Enqueue(new GuiPanelOperation { Show = show, GuiPanelName = guiPanelName, Parameters = parameters});
            if (this.doPanelOperation == null) {
                this.doPanelOperation = UnityCoroutine.StartCoroutine(this, this.DoPanelOperationAsync());
                // Same already-finished check as in RuntimeService_RuntimeChange, so that a later
                // push can start a new coroutine.
                if (this.doPanelOperation.IsFinished) {
                    this.doPanelOperation = null;
                }
            }
        }

        /// <summary>
        /// Requests for unknown panel names are dropped without a log. Requests pushed while this
        /// runs are handled by the same loop.
        /// </summary>
        private IEnumerator DoPanelOperationAsync() {
            while (this.loading != null) {
                yield return null;
            }

            while (this.panelOperations.Count > 0) {
                GuiPanelOperation operation = this.panelOperations.Dequeue();

                GuiPanel guiPanel;
                if (this.TryGetGuiPanelByName(operation.GuiPanelName, out guiPanel)) {
                    if (operation.Show) {
                        if (guiPanel.GetType().FullName == "LoadingScreen") {
                            Diagnostics.Log("[GuiManager] show panel '{0}'", guiPanel.Name);
                        }
                        guiPanel.Show(operation.Parameters);
                    } else {
                        if (guiPanel.GetType().FullName == "LoadingScreen") {
                            Diagnostics.Log("[GuiManager] hide panel '{0}'", guiPanel.Name);
                        }
                        guiPanel.Hide(false);
                    }
                }

                // Waits a frame between requests, so each show or hide starts on its own frame.
                yield return null;
            }

            this.doPanelOperation = null;
        }

        private void OnGuiSceneStateChange(GuiSceneStateChangedEventArgs.GuiSceneState state) {
            if (this.GuiSceneStateChange != null) {
                this.GuiSceneStateChange(this, new GuiSceneStateChangedEventArgs(state));
            }
        }

        /// <summary>
        /// One queued request: the panel's name, whether to show or hide it, and the parameters for
        /// Show.
        /// </summary>
        private struct GuiPanelOperation {
            public StaticString GuiPanelName;
            public object[] Parameters;
            public bool Show;
        }
    }
}
