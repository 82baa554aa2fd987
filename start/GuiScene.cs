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
		Scene.Set(Scene.Singletons[typeof(HeroListPanel)], "heroPanelPrefab", GuiScene.Prefab("HeroPanel", null, typeof(AgeControlToggle), typeof(HeroPanel)).transform);
		Scene.Set(Scene.Singletons[typeof(EndLevelScreen)], "endLevelPanel", Scene.Singletons[typeof(EndLevelPanel)]);
		Scene.Set(Scene.Singletons[typeof(MainGameScreen)], "fidsLootFeedbackPfb", GuiScene.Prefab("FIDSLootFeedback", null, typeof(GamePositionSync), typeof(FIDSLootFeedbackPanel)));
		Scene.Set(Scene.Singletons[typeof(OptionsPanel)], "displayedVolumeMultiplier", 100f);
		Scene.Set(Scene.Singletons[typeof(DustBarPanel)], "roomEnergyPfb", GuiScene.Prefab("RoomEnergy", null, typeof(RoomEnergyPanel)).transform);
		Scene.Singletons[typeof(DustBarPanel)].gameObject.AddComponent<AgeControlToggle>();
		Scene.Set(Scene.Singletons[typeof(HeroStatsPanel)], "equipmentSlotPrefab", GuiScene.Prefab("EquipmentSlot", null, typeof(EquipmentSlotPanel)).transform);
		Transform item = GuiScene.Prefab("InventoryItem", null, typeof(InventoryItemPanel)).transform;
		Transform list = GuiScene.Prefab("InventoryList", prefab => prefab.GetComponent<InventoryListPanel>().InventoryItemPrefab = item, typeof(InventoryListPanel)).transform;
		((InventoryPanel)Scene.Singletons[typeof(InventoryPanel)]).InventoryListPrefab = list;
		((InventoryPanel)Scene.Singletons[typeof(MerchantPanel)]).InventoryListPrefab = list;
		ConstructionPanel construction = (ConstructionPanel)Scene.Singletons[typeof(ConstructionPanel)];
		GameObject option = GuiScene.Prefab("ConstructionOption", prefab => Scene.Set(prefab.GetComponent<ConstructibleModulePanel>(), "toggle", prefab.GetComponent<AgeControlToggle>()), typeof(AgeControlToggle), typeof(ConstructibleModulePanel));
		Scene.Set(construction, "constructionOptionPrefab", option.transform);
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
			GuiScene.AddButtons(panel);
		}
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
		foreach (AgeControlSlider slider in root.GetComponentsInChildren<AgeControlSlider>(true))
		{
			// A slider's knob moves along its track.
			Transform track = Scene.Element<AgeTransform>(slider.name + "Track", slider.transform.parent, new Rect(0f, 0f, 100f, 0f)).transform;
			slider.transform.parent = track;
			slider.MaxValue = 100f;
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
			GuiScene.AddButtons(panel);
		}
		return prefab.gameObject;
	}

	/// <summary>
	/// Gives each click handler of the panel (On...Click, On...Clicked, OnClick...) its control in the panel: the
	/// button or toggle of the panel's field named after the handler, else a new button; a double
	/// click handler goes to the button of its single click.
	/// </summary>
	private static void AddButtons(Cyrotor.Unity.Gui.GuiPanel panel)
	{
		System.Collections.Generic.HashSet<string> handled = new System.Collections.Generic.HashSet<string>();
		AgeControl ownControl = panel.GetComponent<AgeControl>();
		for (Type type = panel.GetType(); type.Assembly == typeof(Dungeon).Assembly; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (!handled.Add(method.Name) || !method.Name.StartsWith("On") || !method.Name.Contains("Click") || method.Name.StartsWith("OnInGame") || method.Name == "OnNotificationClick"
					|| parameters.Length > 1 || (parameters.Length == 1 && parameters[0].ParameterType != typeof(GameObject)))
				{
					continue;
				}
				bool doubleClick = method.Name.EndsWith("DoubleClick");
				string stem = method.Name.Substring(2, method.Name.LastIndexOf("Click") - 2).Replace("Double", string.Empty);
				FieldInfo field = stem.Length == 0 ? null : GuiScene.FieldNamed(panel, stem) ?? GuiScene.FieldNamed(panel, stem.Replace("Button", string.Empty) + "Toggle");
				AgeControl control = field != null ? field.GetValue(panel) as AgeControl : null;
				if (control == null && ownControl != null)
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
				control.GetComponent<AgeTransform>().Position = new Rect(40f * (GuiScene.buttonSlot % 32), 20f * (GuiScene.buttonSlot / 32), 36f, 16f);
				GuiScene.buttonSlot++;
			}
		}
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
