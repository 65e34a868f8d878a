/*
 * Builds in code the contents of each scene the engine host asks for by name. Start hooks Build
 * into Engine.BuildScene, registers the Quit popup's parts, loads the first scene and runs one
 * frame. Build chooses a builder by scene name. Each builder finds named children under a root and
 * adds the components and inspector values that the scripts read. Shared helpers keep that wiring
 * uniform: Prefab records each prefab's root class before loading it, Text pairs a text mesh with
 * a GUI text key, Button adds a collider and a message sender, and Path adds an iTween path.
 * Screen reads back the text that is currently shown.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

// The scenes' part that Unity's scene files play: each scene's root objects, with the components and
// inspector values the scripts need, and the prefabs whose root the scripts ask for by a base class.
public static partial class Scenes
{
	/// <summary>
	/// Build matches this same constant, so the first scene loaded is always the one
	/// BuildPersistent fills.
	/// </summary>
	public const string FIRST_SCENE = "Persistent";

	// Starts the game as the Unity player does: the first scene, then its first frame.
	public static void Start()
	{
		// Build is hooked in and the Quit popup is registered before the first LoadLevel, so both
		// are in place for every scene that follows.
		Engine.BuildScene = Build;
		QuitPopupParts();
		Application.LoadLevel(FIRST_SCENE);
		Engine.Frame();
	}

	// The renderer's part: the path and text of every active text mesh.
	public static List<string> Screen()
	{
		List<string> lines = new List<string>();
		// Only meshes that are active in the hierarchy and have non-empty text are kept. Line
		// breaks become spaces, so each mesh gives exactly one entry: its path, then ": ", then
		// its text.
		foreach (tk2dTextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh))) {
			if (mesh.gameObject.activeInHierarchy && !string.IsNullOrEmpty(mesh.text)) {
				lines.Add(Engine.PathOf(mesh.gameObject) + ": " + mesh.text.Replace("\n", " "));
			}
		}
		return lines;
	}

	private static void Build(string scene)
	{
		// A scene name with no case here builds nothing.
		switch (scene) {
		case FIRST_SCENE:
			BuildPersistent();
			break;
		case "Choose":
			BuildChoose();
			break;
		case "Intro":
			BuildIntro();
			break;
		case "City":
			BuildCity();
			break;
		}
	}

	/*************************
	* Persistent: the objects kept across scenes
	*************************/

	private static void BuildPersistent()
	{
		// Both graphics variants under the preloader get the "general.loading" title and their own
		// preloader script.
		GameObject preloader = Prefab("Prefabs/Persistent/SimplePreloader", typeof(SimplePreloader));
		Text(preloader.transform, "Graphics Standard/Title", "general.loading");
		Text(preloader.transform, "Graphics Car/Title", "general.loading");
		preloader.transform.Find("Graphics Standard").gameObject.AddComponent<StandardPreloader>();
		preloader.transform.Find("Graphics Car").gameObject.AddComponent<CarPreloader>();
		// The car's paths run along x only: in from -700 to 0, out from 0 to 700, and the car
		// object itself crosses from 700 to -700.
		Path(preloader.transform, "Graphics Car/Car Path In", new Vector3(-700, 0, 0), Vector3.zero);
		Path(preloader.transform, "Graphics Car/Car Path Out", Vector3.zero, new Vector3(700, 0, 0));
		Child(preloader.transform, "Graphics Car/Objects/Tree").AddComponent<ObjectAnimation>();
		Child(preloader.transform, "Graphics Car/Objects/House").AddComponent<ObjectAnimation>();
		Path(preloader.transform, "Graphics Car/Preloader Car Object", new Vector3(700, 0, 0), new Vector3(-700, 0, 0));

		GameObject save = Prefab("Prefabs/Persistent/SaveGameManager", typeof(SaveGameManager));
		save.GetComponent<SaveGameManager>().firstScene = "Choose";

		// The save manager and the preloader are the prefabs configured above. The other entries
		// go through Prefab as well, so their root classes are registered too.
		Persistent persistent = new GameObject("Persistent").AddComponent<Persistent>();
		persistent.children = new Transform[] {
			save.transform,
			Prefab("Prefabs/Persistent/SettingsManager", typeof(SettingsManager)).transform,
			Prefab("Prefabs/Persistent/GuiTextManager", typeof(GuiTextManager)).transform,
			preloader.transform,
			Prefab("Prefabs/Persistent/GuiManager", typeof(GuiManager)).transform,
			Prefab("Prefabs/Persistent/MusicController", typeof(MusicController)).transform,
			Prefab("Prefabs/Persistent/SoundEffectsController", typeof(SoundEffectsController)).transform,
			Prefab("Prefabs/Persistent/AmbientController", typeof(AmbientController)).transform,
			Prefab("Prefabs/Persistent/FireEffectsController", typeof(FireEffectsController)).transform,
			Prefab("Prefabs/Persistent/CrimeEffectsController", typeof(CrimeEffectsController)).transform
		};
		new GameObject("Main Camera").AddComponent<Camera>();
	}

	/*************************
	* Choose: the player's mayor, name, colour and language
	*************************/

	// The colour picker's materials: ten hues, each with a darker twin.
	private static readonly Color[] PICKER_COLOURS = { new Color(0.85f, 0.2f, 0.2f), new Color(0.95f, 0.55f, 0.15f), new Color(0.95f, 0.85f, 0.2f),
		new Color(0.55f, 0.8f, 0.25f), new Color(0.15f, 0.6f, 0.3f), new Color(0.15f, 0.7f, 0.7f), new Color(0.2f, 0.45f, 0.85f),
		new Color(0.5f, 0.3f, 0.8f), new Color(0.9f, 0.4f, 0.7f), new Color(0.6f, 0.4f, 0.25f) };

	/// <summary>
	/// Wires the Choose page: two person buttons, Next, two language buttons, the name input, and a
	/// ten-colour picker whose materials are tinted at build time.
	/// </summary>
	private static void BuildChoose()
	{
		Transform gui = Gui();
		GameObject page = Child(gui, "Choose Page");
		ChoosePage choose = page.AddComponent<ChoosePage>();
		choose.nextScene = "Intro";
		FsmStateAction music = new PlayMusic { song = new FsmString { Value = "Menu_loop" } };
		// The background music is a one-state PlayMaker FSM whose only action plays "Menu_loop".
		new GameObject("Music").AddComponent<PlayMakerFSM>().Fsm = new Fsm { StartState = "Play", States = new[] { new FsmState { Name = "Play", Actions = new[] { music } } } };

		Text(page.transform, "0 Title", "choose.title");
		Child(page.transform, "1 Title").AddComponent<tk2dTextMesh>();
		// These buttons target the page object itself, so their messages go to the ChoosePage
		// added there.
		Button(page.transform, "Person Female", page, "Person1Click");
		Button(page.transform, "Person Male", page, "Person2Click");
		Sprite(page.transform, "Person Female/Character/Character", "MayorFemale");
		Sprite(page.transform, "Person Male/Character/Character", "MayorMale");
		Button(page.transform, "Button Next", page, "NextClick");
		Button(page.transform, "Edit Language/Button Lang No", page, "NoLanguageClick").AddComponent<UIButtoniTweenPlaneColour>();
		Button(page.transform, "Edit Language/Button Lang Nyno", page, "NynoLanguageClick").AddComponent<UIButtoniTweenPlaneColour>();

		GameObject input = Child(page.transform, "Input");
		Child(input.transform, "NGUI Label").AddComponent<UILabel>();
		input.AddComponent<UIInput>();
		Text(input.transform, "Label", "choose.input_name");
		input.AddComponent<InputField>();

		GameObject picker = Child(page.transform, "Color Picker");
		picker.AddComponent<ColourPicker>();
		for (int i = 1; i <= 10; i++) {
			Button(picker.transform, "You/Colour " + i, picker, "ChooseClick");
			// i runs from 1 to 10, so button names and material suffixes are 1-based while
			// PICKER_COLOURS is 0-based. For example, i = 3 uses PICKER_COLOURS[2] (0.95, 0.85,
			// 0.2), and its dark material becomes 60% of that: (0.57, 0.51, 0.12). Each colour
			// button sends ChooseClick to the picker.
			Color light = PICKER_COLOURS[i - 1];
			((Material)Resources.Load("Materials/ColourPicker" + i)).color = light;
			((Material)Resources.Load("Materials/ColourPickerDark" + i)).color = new Color(light.r * 0.6f, light.g * 0.6f, light.b * 0.6f);
		}
	}

	/*************************
	* Intro: the election night, four scenes and the skip button
	*************************/

	private static void BuildIntro()
	{
		GameObject intro = new GameObject("Intro");
		GameObject silhouettes = Child(intro.transform, "Scene 1 - Silhouettes");
		silhouettes.AddComponent<IntroElectionScene1>();
		// Gives one poster each to the player and the opponent, named from the enum value, e.g.
		// "Poster Player".
		foreach (Poster.Types type in new[] { Poster.Types.Player, Poster.Types.Opponent }) {
			GameObject poster = Child(silhouettes.transform, "Poster " + type);
			poster.AddComponent<Poster>().type = type;
			Child(poster.transform, "Border").AddComponent<tk2dSprite>();
			Child(poster.transform, "Picture").AddComponent<tk2dSprite>();
			Child(poster.transform, "Text Name").AddComponent<tk2dTextMesh>();
		}
		Child(intro.transform, "Scene 2 - Urne").AddComponent<IntroElectionScene2>();
		Child(intro.transform, "Scene 3 - Town Hall").AddComponent<IntroElectionScene3>();
		Child(intro.transform, "Scene 4 - Office").AddComponent<IntroElectionScene4>();
		// SkipIntroButton is added to the same object that receives the collider and the message
		// sender.
		Button(intro.transform, "Skip Button", null, "SkipIntroClick").AddComponent<SkipIntroButton>();
		// Called here only to create the Root object; its return value is unused.
		Gui();
	}

	/*************************
	* Helpers
	*************************/

	private static Transform Gui()
	{
		GameObject root = new GameObject("Root");
		return root.transform.Find("GUI");
	}

	/// <summary>
	/// Maps each prefab path to the loaded object that parts last ran on.
	/// </summary>
	private static readonly Dictionary<string, GameObject> described = new Dictionary<string, GameObject>();

	// A prefab (kept outside the scenes) whose root carries the given class; parts describes it once.
	private static GameObject Prefab(string path, Type root, Action<GameObject> parts = null)
	{
		// The root class is recorded on every call, even when parts is null.
		Engine.PrefabRoots[path] = root;
		GameObject prefab = (GameObject)Resources.Load(path);
		GameObject last;
		// parts runs only the first time a path is seen, or again when Resources.Load returns a
		// different object than last time. This keeps components from being added twice to the
		// same prefab.
		if (parts != null && (!described.TryGetValue(path, out last) || last != prefab)) {
			described[path] = prefab;
			parts(prefab);
		}
		return prefab;
	}

	private static GameObject Child(Transform parent, string path)
	{
		// The path is a slash-separated hierarchy path. If it matches no child, Find returns null
		// and .gameObject throws, so names must match the hierarchy exactly.
		return parent.Find(path).gameObject;
	}

	private static GameObject Text(Transform parent, string path, string pathID)
	{
		GameObject go = Child(parent, path);
		go.AddComponent<tk2dTextMesh>();
		// GUITextFromXML appends its valueID, which defaults to "_text", so "general.loading" is
		// looked up as "general.loading._text".
		go.AddComponent<GUITextFromXML>().pathID = pathID;
		return go;
	}

	private static void Sprite(Transform parent, string path, string sprite)
	{
		Child(parent, path).AddComponent<tk2dSprite>().SetSprite(sprite);
	}

	private static void Path(Transform parent, string path, params Vector3[] nodes)
	{
		GameObject go = Child(parent, path);
		iTweenPath tweenPath = go.AddComponent<iTweenPath>();
		// Each path is named after its own object, e.g. "Car Path In".
		tweenPath.pathName = go.name;
		// Nodes are appended in the order they are passed.
		tweenPath.nodes.AddRange(nodes);
	}

	// A button as the scenes wire them: a collider and a message to its target (itself if none).
	private static GameObject Button(Transform parent, string path, GameObject target, string function)
	{
		GameObject go = Child(parent, path);
		go.AddComponent<BoxCollider>();
		UIButtonMessageSound button = go.AddComponent<UIButtonMessageSound>();
		// A null target is stored as is.
		button.target = target;
		button.functionName = function;
		return go;
	}
}
