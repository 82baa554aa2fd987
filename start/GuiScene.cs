using System;
using System.Linq;
using System.Reflection;
using Cyrotor.Unity.Gui;
using UnityEngine;

/// <summary>
/// The "Gui" scene that the gui manager loads: one root named "Gui" with its age manager and tooltip
/// controller, and every screen and panel of the game, each beside the elements that it refers to,
/// with the fields that the code reads set and a button for each of its click handlers.
/// </summary>
public static class GuiScene
{
	public const string Name = "Gui";

	/// <summary>
	/// Buttons in a row: the rows leave a column on the right of the screen to the lists.
	/// </summary>
	private const int Columns = 28;

	/// <summary>
	/// Where the lists stand, one under another in the right column: each copy of a list's item in a
	/// row of its own.
	/// </summary>
	private const float ListX = 40f * GuiScene.Columns;

	private const float ListWidth = 160f;

	/// <summary>
	/// The controls that a handler's name does not lead to: "Panel.Handler" and the panel's field.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, string> Controls = new System.Collections.Generic.Dictionary<string, string>
	{
		{ "HeroPanel.OnHeroesButtonClick", "togglePanel" },
	};

	/// <summary>
	/// Next free place of a handler's button: the buttons stand in rows along the top of the screen.
	/// </summary>
	private static int buttonSlot;

	public static void Build()
	{
		GameObject root = new GameObject(GuiScene.Name);
		root.SetActive(false);
		root.AddComponent<AgeManager>();
		root.AddComponent<GuiTooltipController>().TooltipRoot = Scene.Element<AgeTransform>("Tooltips", root.transform, new Rect(0f, 0f, Screen.width, Screen.height));
		GuiScene.buttonSlot = 0;
		Type[] types = typeof(Dungeon).Assembly.GetTypes().Where(type => !type.IsAbstract && (typeof(SingletonGuiPanel).IsAssignableFrom(type) || typeof(SingletonGuiScreen).IsAssignableFrom(type) || typeof(SingletonGuiModalPanel).IsAssignableFrom(type))).OrderBy(type => type.Name).ToArray();
		Cyrotor.Unity.Gui.GuiPanel[] panels = types.Select(type => GuiScene.Panel(root.transform, type)).ToArray();

		// The references that the editor set by hand: prefabs, and panels referred to by a base type.
		Scene.Set(Scene.Singletons[typeof(HeroListPanel)], "heroPanelPrefab", GuiScene.Item("HeroPanel", null, typeof(AgeControlToggle), typeof(HeroPanel)).transform);
		Scene.Set(Scene.Singletons[typeof(EndLevelScreen)], "endLevelPanel", Scene.Singletons[typeof(EndLevelPanel)]);
		Scene.Set(Scene.Singletons[typeof(MainGameScreen)], "fidsLootFeedbackPfb", GuiScene.Prefab("FIDSLootFeedback", null, typeof(GamePositionSync), typeof(FIDSLootFeedbackPanel)));
		Scene.Set(Scene.Singletons[typeof(OptionsPanel)], "displayedVolumeMultiplier", 100f);
		Scene.Set(Scene.Singletons[typeof(DustBarPanel)], "roomEnergyPfb", GuiScene.Prefab("RoomEnergy", null, typeof(RoomEnergyPanel)).transform);
		Scene.Singletons[typeof(DustBarPanel)].gameObject.AddComponent<AgeControlToggle>();
		Scene.Set(Scene.Singletons[typeof(HeroStatsPanel)], "equipmentSlotPrefab", GuiScene.Item("EquipmentSlot", null, typeof(EquipmentSlotPanel)).transform);
		Transform item = GuiScene.Item("InventoryItem", null, typeof(InventoryItemPanel)).transform;
		Transform list = GuiScene.Prefab("InventoryList", prefab => prefab.GetComponent<InventoryListPanel>().InventoryItemPrefab = item, typeof(InventoryListPanel)).transform;
		GuiScene.List(list.GetComponent<InventoryListPanel>().InventoryTable, 0f, 0f);
		((InventoryPanel)Scene.Singletons[typeof(InventoryPanel)]).InventoryListPrefab = list;
		((InventoryPanel)Scene.Singletons[typeof(MerchantPanel)]).InventoryListPrefab = list;
		ConstructionPanel construction = (ConstructionPanel)Scene.Singletons[typeof(ConstructionPanel)];
		GameObject option = GuiScene.Prefab("ConstructionOption", prefab => Scene.Set(prefab.GetComponent<ConstructibleModulePanel>(), "toggle", prefab.GetComponent<AgeControlToggle>()), typeof(AgeControlToggle), typeof(ConstructibleModulePanel));
		Scene.Set(construction, "constructionOptionPrefab", option.transform);
		Scene.Set(construction, "moduleDestructionCursorTexture", new Texture2D(32, 32));
		Scene.Set(construction, "constructionCategories", Enumerable.Range(0, 4).Select(index => GuiScene.Panel(construction.transform.parent, typeof(ConstructionCategoryPanel), "Category" + index).gameObject.AddComponent<AgeControlToggle>()).ToArray());
		foreach (AgeControlToggle category in GuiScene.Field<AgeControlToggle[]>(construction, "constructionCategories"))
		{
			category.GetComponent<AgeTransform>().Position = new Rect(0f, 0f, 0f, 0f);
		}
		TutorialPanel tutorial = (TutorialPanel)Scene.Singletons[typeof(TutorialPanel)];
		Scene.Set(tutorial, "pages", Enumerable.Range(1, 3).Select(page => GuiScene.Panel(tutorial.transform, typeof(TutorialPagePanel), "Page" + page)).Cast<TutorialPagePanel>().ToArray());

		// The panels that follow a thing of the game on the screen.
		foreach (Type type in new[] { typeof(DialogPanel), typeof(CrystalPanel), typeof(HeroRecruitmentPanel) })
		{
			Scene.Singletons[type].gameObject.AddComponent<GamePositionSync>();
		}
		foreach (Cyrotor.Unity.Gui.GuiPanel panel in panels)
		{
			Scene.Wire(panel, 2);
		}
		GuiScene.Field<HeroGroupPanel>(Scene.Singletons[typeof(MainGameScreen)], "heroGroupPanel").gameObject.AddComponent<AgeControlToggle>();
		foreach (Type type in new[] { typeof(NotificationPanel), typeof(EventPanel) })
		{
			Scene.Set(Scene.Singletons[type], "minDisplayDuration", 1f);
			Scene.Set(Scene.Singletons[type], "maxDisplayDuration", 3f);
		}
		// The panels that fade: the tutorial, and the notifications' areas.
		// The tutorial also opens from the game menu, over the paused game.
		tutorial.gameObject.AddComponent<AgeModifierAlpha>().TimeScaleDependant = false;
		GuiScene.Field<AgeTransform>(Scene.Singletons[typeof(NotificationPanel)], "notificationArea").gameObject.AddComponent<AgeModifierAlpha>();
		GuiScene.Field<AgeTransform>(Scene.Singletons[typeof(EventPanel)], "notificationArea").gameObject.AddComponent<AgeModifierAlpha>();
		foreach (Cyrotor.Unity.Gui.GuiPanel panel in root.GetComponentsInChildren<Cyrotor.Unity.Gui.GuiPanel>(true))
		{
			GuiScene.AddButtons(panel, ref GuiScene.buttonSlot);
		}
		// The lists in the right column: the heroes' entries (the hero list is their table); the
		// selected hero's equipment slots, in the stats panel that the hero list moves down to the
		// selected entry, below the entries; the inventory's or the merchant's rows.
		GuiScene.List(Scene.Singletons[typeof(HeroListPanel)].GetComponent<AgeTransform>(), GuiScene.ListX, 80f);
		AgeTransform equipment = GuiScene.Field<AgeTransform>(Scene.Singletons[typeof(HeroStatsPanel)], "equipmentTable");
		equipment.transform.parent = Scene.Singletons[typeof(HeroStatsPanel)].transform;
		GuiScene.List(equipment, GuiScene.ListX, 140f);
		((InventoryPanel)Scene.Singletons[typeof(InventoryPanel)]).InventoryListContainer.Position = new Rect(GuiScene.ListX, 360f, GuiScene.ListWidth, 0f);
		((InventoryPanel)Scene.Singletons[typeof(MerchantPanel)]).InventoryListContainer.Position = new Rect(GuiScene.ListX, 360f, GuiScene.ListWidth, 0f);
		MoviePanel movie = (MoviePanel)Scene.Singletons[typeof(MoviePanel)];
		GuiScene.Field<AgePrimitiveMovie_AVProWindowsMedia>(movie, "movieCpnt").PlaybackCompleteTarget = movie.gameObject;
		GuiScene.Field<AgeControlButton>(Scene.Singletons[typeof(MainMenuPanel)], "continueButton").gameObject.AddComponent<AgeTooltip>();
		GuiScene.Field<AgeControlButton>(Scene.Singletons[typeof(GameMenuPanel)], "saveQuitButton").gameObject.AddComponent<AgeTooltip>();
		// The font is art: a blank one stands in for it.
		AgeFont font = Scene.Child(Scene.Prefabs, "Font", Vector3.zero, typeof(AgeFont)).GetComponent<AgeFont>();
		foreach (AgePrimitiveLabel label in root.GetComponentsInChildren<AgePrimitiveLabel>(true).Concat(Scene.Prefabs.GetComponentsInChildren<AgePrimitiveLabel>(true)))
		{
			label.Font = font;
		}
		root.SetActive(true);
	}

	/// <summary>
	/// The tooltip panel that the tooltip manager instantiates for each tooltip class.
	/// </summary>
	public static GameObject TooltipPanelPrefab()
	{
		GuiTooltipPanel prefab = Scene.Element<GuiTooltipPanel>("TooltipPanel", Scene.Prefabs, new Rect(0f, 0f, 200f, 50f));
		prefab.FeaturesTable = Scene.Element<AgeTransform>("Features", prefab.transform, new Rect(0f, 0f, 200f, 50f));

		// The text feature that the tooltip descriptions name, a resource of the project.
		PanelFeatureDescription text = Scene.Element<PanelFeatureDescription>("FeatureText", Scene.Prefabs, new Rect(0f, 0f, 200f, 20f));
		text.Description = Scene.Element<AgePrimitiveLabel>("Description", text.transform, new Rect(0f, 0f, 200f, 20f));
		text.Description.Font = Scene.Child(Scene.Prefabs, "Font", Vector3.zero, typeof(AgeFont)).GetComponent<AgeFont>();
		Host.RegisterResource("Gui/Tooltips/FeatureText", text.gameObject);
		return prefab.gameObject;
	}

	/// <summary>
	/// A serialised field of a panel, as the scene set it.
	/// </summary>
	public static T Field<T>(Component panel, string name)
	{
		return (T)panel.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(panel);
	}

	/// <summary>
	/// A panel on the whole screen, in a holder of its own beside the elements that it refers to; a
	/// singleton panel is what a reference of its type points at.
	/// </summary>
	private static Cyrotor.Unity.Gui.GuiPanel Panel(Transform parent, Type type, string name = null)
	{
		GameObject holder = new GameObject((name ?? type.Name) + "Group");
		holder.transform.parent = parent;
		AgeTransform ageTransform = Scene.Element<AgeTransform>(name ?? type.Name, holder.transform, new Rect(0f, 0f, Screen.width, Screen.height));
		Cyrotor.Unity.Gui.GuiPanel panel = (Cyrotor.Unity.Gui.GuiPanel)ageTransform.gameObject.AddComponent(type);
		if (name == null)
		{
			Scene.Singletons[type] = panel;
		}
		else
		{
			Scene.Wire(panel, 1);
		}
		return panel;
	}

	/// <summary>
	/// A gui prefab: a panel with its elements.
	/// </summary>
	private static GameObject Prefab(string name, Action<GameObject> preset, params Type[] types)
	{
		return GuiScene.Prefab(name, preset, ref GuiScene.buttonSlot, types);
	}

	/// <summary>
	/// A list's item prefab: its controls side by side from its left, so that each copy's controls
	/// lie in the copy's own row.
	/// </summary>
	private static GameObject Item(string name, Action<GameObject> preset, params Type[] types)
	{
		int slot = 0;
		return GuiScene.Prefab(name, preset, ref slot, types);
	}

	private static GameObject Prefab(string name, Action<GameObject> preset, ref int slot, params Type[] types)
	{
		Transform prefab = Scene.Element<AgeTransform>(name, Scene.Prefabs, new Rect(0f, 0f, 0f, 0f)).transform;
		foreach (Type type in types)
		{
			prefab.gameObject.AddComponent(type);
		}
		if (preset != null)
		{
			preset(prefab.gameObject);
		}
		foreach (Cyrotor.Unity.Gui.GuiPanel panel in prefab.GetComponents<Cyrotor.Unity.Gui.GuiPanel>())
		{
			Scene.Wire(panel, 2);
			GuiScene.AddButtons(panel, ref slot);
		}
		return prefab.gameObject;
	}

	/// <summary>
	/// A table that lays its copies out one under another, each in a row of a button's height.
	/// </summary>
	private static void List(AgeTransform table, float x, float y)
	{
		table.Position = new Rect(x, y, GuiScene.ListWidth, 0f);
		table.TableArrangement = true;
		table.ChildWidth = GuiScene.ListWidth;
		table.ChildHeight = 16f;
		table.VerticalSpacing = 4f;
	}

	/// <summary>
	/// Gives each click handler of the panel (On...Click, On...Clicked, OnClick...) its control in the panel: the
	/// button or toggle of the panel's field named after the handler, else a new button; a double
	/// click handler goes to the button of its single click. A link's handler (Open...URL) gets a new
	/// button; a slider's drag handler (On...SliderDrag) goes to the slider of its field, whose knob
	/// moves along a track. The controls take the next places from slot on.
	/// </summary>
	private static void AddButtons(Cyrotor.Unity.Gui.GuiPanel panel, ref int slot)
	{
		System.Collections.Generic.HashSet<string> handled = new System.Collections.Generic.HashSet<string>();
		AgeControl ownControl = panel.GetComponent<AgeControl>();
		for (Type type = panel.GetType(); type.Assembly == typeof(Dungeon).Assembly; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] parameters = method.GetParameters();
				bool link = method.Name.StartsWith("Open") && method.Name.EndsWith("URL");
				bool drag = method.Name.StartsWith("On") && method.Name.EndsWith("SliderDrag");
				if (!handled.Add(method.Name) || !(link || drag || (method.Name.StartsWith("On") && method.Name.Contains("Click"))) || method.Name.StartsWith("OnInGame") || method.Name == "OnNotificationClick"
					|| parameters.Length > 1 || (parameters.Length == 1 && parameters[0].ParameterType != typeof(GameObject)))
				{
					continue;
				}
				if (drag)
				{
					// A track of three places, in one row.
					if (slot % GuiScene.Columns > GuiScene.Columns - 3)
					{
						slot += GuiScene.Columns - slot % GuiScene.Columns;
					}
					AgeControlSlider slider = GuiScene.Slider(panel, method.Name.Substring(2, method.Name.Length - "SliderDrag".Length - 2));
					slider.OnDragObject = panel.gameObject;
					slider.OnDragMethod = method.Name;
					slider.transform.parent = Scene.Element<AgeTransform>(slider.name + "Track", panel.transform, GuiScene.Place(slot, 100f)).transform;
					slider.GetComponent<AgeTransform>().Position = new Rect(0f, 0f, 10f, 16f);
					slider.MaxValue = 100f;
					slot += 3;
					continue;
				}
				bool doubleClick = method.Name.EndsWith("DoubleClick");
				string stem = link ? string.Empty : method.Name.Substring(2, method.Name.LastIndexOf("Click") - 2).Replace("Double", string.Empty);
				string name;
				FieldInfo field = GuiScene.Controls.TryGetValue(type.Name + "." + method.Name, out name) ? GuiScene.FieldNamed(panel, name)
					: stem.Length == 0 ? null : GuiScene.FieldNamed(panel, stem) ?? GuiScene.FieldNamed(panel, stem.Replace("Button", string.Empty) + "Toggle");
				AgeControl control = field != null ? field.GetValue(panel) as AgeControl : null;
				if (control == null && ownControl != null && !link)
				{
					// A panel that is a control itself answers its first handler.
					control = ownControl;
					ownControl = null;
				}
				AgeControlToggle toggle = control as AgeControlToggle;
				AgeControlButton button = control as AgeControlButton;
				if (toggle != null)
				{
					toggle.OnSwitchObject = panel.gameObject;
					toggle.OnSwitchMethod = method.Name;
				}
				else if (button != null && doubleClick)
				{
					button.OnDoubleClickObject = panel.gameObject;
					button.OnDoubleClickMethod = method.Name;
					continue;
				}
				else
				{
					button = button ?? Scene.Element<AgeControlButton>(method.Name, panel.transform, new Rect(0f, 0f, 0f, 0f));
					button.OnActivateObject = panel.gameObject;
					button.OnActivateMethod = method.Name;
					control = button;
				}
				if (control.gameObject != panel.gameObject)
				{
					control.transform.parent = panel.transform;
				}
				control.GetComponent<AgeTransform>().Position = GuiScene.Place(slot, 36f);
				slot++;
			}
		}
	}

	/// <summary>
	/// The place of that number in the rows of buttons, of the width.
	/// </summary>
	private static Rect Place(int slot, float width)
	{
		return new Rect(40f * (slot % GuiScene.Columns), 20f * (slot / GuiScene.Columns), width, 16f);
	}

	/// <summary>
	/// The slider of the panel's field that the stem starts with the name of ("MasterVolume": masterVolSlider).
	/// </summary>
	private static AgeControlSlider Slider(Cyrotor.Unity.Gui.GuiPanel panel, string stem)
	{
		return (AgeControlSlider)Scene.Fields(panel).First(field => field.FieldType == typeof(AgeControlSlider) && stem.StartsWith(field.Name.Replace("Slider", string.Empty), StringComparison.OrdinalIgnoreCase)).GetValue(panel);
	}

	private static FieldInfo FieldNamed(Cyrotor.Unity.Gui.GuiPanel panel, string name)
	{
		for (Type type = panel.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
			if (field != null && typeof(AgeControl).IsAssignableFrom(field.FieldType))
			{
				return field;
			}
		}
		return null;
	}
}
