// The world's environment (issue 7): lighting and fog by depth, the camera's image effects, the water's
// shader values and sea plane, the blank seabed with its coral rocks, the particles around the whale,
// the splash screen and the subtitles.
using UnityEngine;
using UnityEngine.UI;

public static partial class WorldScene
{
	/// <summary>The layer of the seabed, which coral rocks are placed on and fish steer clear of.</summary>
	public const int SeabedLayer = 8;

	static void BuildEnvironment()
	{
		Camera camera = StartScene.MainCamera;
		Transform whale = StartScene.Whale.transform;

		BuildLighting(camera);
		BuildImageEffects(camera);
		BuildWater(camera);
		BuildSeabed();
		BuildParticles(whale);
		BuildScreenOverlays(StartScene.Canvas.transform);
	}

	/// <summary>
	/// RenderingAndLightingController: ambient light, sun intensity, skybox colours and the camera's fog
	/// set from the whale's depth (0 at the surface to 200 m, as its curves and gradients run).
	/// </summary>
	static void BuildLighting(Camera camera)
	{
		var sun = new GameObject("Directional Light");
		sun.transform.eulerAngles = new Vector3(50, -30, 0);
		Light light = sun.AddComponent<Light>();

		var go = new GameObject("Rendering And Lighting");
		go.SetActive(false);
		go.AddComponent<RenderingAndLightingController>()
			.Set("underwaterSkyBoxTopColour", new Color(0.2f, 0.5f, 0.7f))
			.Set("underwaterSkyBoxMidColour", new Color(0.1f, 0.3f, 0.5f))
			.Set("underwaterSkyBoxBottomColour", new Color(0f, 0.1f, 0.2f))
			.Set("backgroundTintColor", Fade(new Color(0.3f, 0.6f, 0.8f), new Color(0f, 0.05f, 0.1f)))
			.Set("ambientLightingColor", Fade(new Color(0.6f, 0.8f, 1f), new Color(0.02f, 0.05f, 0.1f)))
			.Set("fogMode", FogMode.Linear)
			.Set("fogDensity", AnimationCurve.Linear(0, 1, 1, 5))
			.Set("linearFogStart", AnimationCurve.Linear(0, 20, 1, 0))
			.Set("linearFogEnd", AnimationCurve.Linear(0, 300, 1, 60))
			.Set("heightFogDensity", AnimationCurve.Linear(0, 1, 1, 3))
			.Set("heightFogStart", AnimationCurve.Linear(0, 0, 1, 0))
			.Set("midRangeFogTint", new Color(0.2f, 0.4f, 0.5f))
			.Set("skyBoxTopColour", new Color(0.4f, 0.7f, 1f))
			.Set("skyBoxHorizonColour", new Color(0.8f, 0.9f, 1f))
			.Set("backgroundColorCorrection", AddBackgroundColorCorrection(camera))
			.Set("mainDirectionalLight", light)
			.Set("skyBoxMaterial", new Material(Shader.Find("Skybox/Underwater Gradient")) { name = "Skybox" });
		go.SetActive(true);
	}

	static BackgroundColorCorrection AddBackgroundColorCorrection(Camera camera)
	{
		return camera.gameObject.AddComponent<BackgroundColorCorrection>()
			.Set("material", new Material(Shader.Find("Hidden/Background Colour Correction")) { name = "Background Colour Correction" })
			.Set("tintByDepth", Fade(new Color(0.8f, 0.9f, 1f), new Color(0.1f, 0.2f, 0.4f)))
			.Set("maxDepth", 500f);
	}

	/// <summary>
	/// The camera's image effects: the fog's shader, colour correction by depth, the volumetric clouds
	/// (their own camera and texture, composited into the picture) and the empty fog mask camera, which
	/// SeascapeRenderController keeps at their sizes.
	/// </summary>
	static void BuildImageEffects(Camera camera)
	{
		GameObject main = camera.gameObject;
		var fog = main.GetComponent<GlobalFogWithCustomBackgroundAndColourCorrection>();
		fog.fogShader = Shader.Find("Hidden/GlobalFogWithCustomBackground");

		Camera skybox = Child(camera.transform, "Skybox Camera", Vector3.zero).AddComponent<Camera>();
		main.AddComponent<DepthBasedColourCorrection>()
			.Set("colourGradeShader", Shader.Find("Hidden/Depth Colour Grade"))
			.Set("redPercentage", AnimationCurve.Linear(0, 1, 200, 0.2f))
			.Set("greenPercentage", AnimationCurve.Linear(0, 1, 200, 0.6f))
			.Set("bluePercentage", AnimationCurve.Linear(0, 1, 200, 1))
			.Set("totalGradingPercentage", AnimationCurve.Linear(0, 0, 200, 1))
			.Set("saturationPercentage", AnimationCurve.Linear(0, 1, 200, 0.5f))
			.Set("skyboxCamera", skybox);

		var clouds = new RenderTexture(100, 100, 0) { name = "Volumetric Clouds" };
		GameObject cloudCamera = Child(camera.transform, "Volumetric Cloud Camera", Vector3.zero);
		cloudCamera.AddComponent<Camera>().targetTexture = clouds;
		var cloudRenderer = cloudCamera.AddComponent<RenderVolumetricMaterialFullscreen>()
			.Set("material", new Material(Shader.Find("Hidden/Volumetric Clouds")) { name = "Volumetric Clouds" });
		var composite = main.AddComponent<CompositeImageEffect>();
		composite.shader = Shader.Find("Hidden/Composite");
		composite.inputTexture = clouds;

		GameObject fogMask = Child(camera.transform, "Height Depth Fog Mask Camera", Vector3.zero);
		fogMask.AddComponent<Camera>();
		var emptyFog = fogMask.AddComponent<GlobalFogWithCustomBackgroundAndColourCorrection>();
		emptyFog.fogShader = fog.fogShader;
		main.AddComponent<SeascapeRenderController>()
			.Set("volumetricCloudRenderController", cloudRenderer)
			.Set("volumetricCloudsRenderTexture", clouds)
			.Set("emptyHeightDepthFogController", emptyFog)
			.Set("emptyHeightDepthFogRenderTexture", new RenderTexture(Screen.width, Screen.height, 24) { name = "Height Depth Fog Mask" });
	}

	/// <summary>The water's wave values (a flat sea) and the sea plane that follows the camera.</summary>
	static void BuildWater(Camera camera)
	{
		new GameObject("Water Shader Parameters").AddComponent<WaterShaderParameters>();

		var seaPlane = new GameObject("Sea Plane With Hat");
		seaPlane.AddComponent<MeshFilter>();
		seaPlane.AddComponent<MeshRenderer>();
		camera.gameObject.AddComponent<SeaPlaneWithHatMover>().seaPlaneWithHat = seaPlane.transform;
	}

	/// <summary>
	/// A blank seabed (a flat box 40 m down) and, following the whale, a PrefabPlacer placing coral
	/// rocks on it; each rock grows corals (CoralColoured, coloured from the CoralColourScheme).
	/// </summary>
	static void BuildSeabed()
	{
		var seabed = new GameObject("Seabed");
		seabed.layer = SeabedLayer;
		seabed.transform.position = new Vector3(0, -45, 0);
		seabed.AddComponent<BoxCollider>().size = new Vector3(2000, 10, 2000);
		seabed.AddComponent<MeshRenderer>();

		var scheme = new GameObject("Coral Colour Scheme").AddComponent<CoralColourScheme>();
		scheme.topColours = new[] { new Color(1f, 0.4f, 0.6f), new Color(1f, 0.6f, 0.2f), new Color(0.6f, 0.3f, 0.9f) };
		scheme.bottomColours = new[] { new Color(0.5f, 0.1f, 0.3f), new Color(0.4f, 0.2f, 0.1f) };

		GameObject coral = Child(templates, "Coral", Vector3.zero);
		coral.AddComponent<MeshFilter>();
		coral.AddComponent<MeshRenderer>();
		coral.AddComponent<CoralColoured>().colourScheme = scheme;
		var coralData = new CoralData { name = "Coral Data", coralPrefabs = new[] { coral } };

		GameObject rock = Child(templates, "Coral Rock", Vector3.zero);
		rock.AddComponent<BoxCollider>().size = new Vector3(4, 3, 4);
		rock.AddComponent<MeshRenderer>();
		var coralRock = rock.AddComponent<CoralRock>();
		coralRock.coralData = coralData;
		coralRock.number = 10;

		var placer = new GameObject("Coral Rock Placer");
		placer.AddComponent<FollowWhale>();
		var prefabPlacer = placer.AddComponent<PrefabPlacer>();
		prefabPlacer.prefab = rock;
		prefabPlacer.raycastMask = 1 << SeabedLayer;
	}

	/// <summary>
	/// Around the whale: marine snow emitted at points that follow it, light shafts that face the camera
	/// and shrink as it nears them, a compass rose that keeps level with its heading, and the splashes
	/// and bubbles of its mass points crossing the surface.
	/// </summary>
	static void BuildParticles(Transform whale)
	{
		var snowPoints = new GameObject("Marine Snow Points");
		snowPoints.AddComponent<FollowWhale>();
		for (int i = 0; i < 4; i++)
			Child(snowPoints.transform, "Snow Point " + (i + 1), new Vector3(i % 2 == 0 ? -10 : 10, -5, i < 2 ? -10 : 10));
		var snow = new GameObject("Marine Snow");
		snow.SetActive(false);
		snow.AddComponent<ParticleSystem>();
		snow.AddComponent<EmitInChildren>().Set("childHolder", snowPoints.transform);
		snow.SetActive(true);

		for (int i = 0; i < 3; i++) {
			var shaft = new GameObject("Light Shaft " + (i + 1));
			shaft.transform.position = new Vector3(-20 + 20 * i, -5, 40);
			GameObject mesh = Child(shaft.transform, "Light Shaft Mesh", Vector3.zero);
			mesh.AddComponent<MeshRenderer>();
			shaft.AddComponent<LookAtCamera>();
			var fade = shaft.AddComponent<FadeWithDistance>();
			fade.meshRendererHolder = mesh;
			fade.alphaCurve = AnimationCurve.Linear(5, 0, 20, 1);
		}

		GameObject compass = Child(whale, "Compass Rose", new Vector3(0, 3, 0));
		compass.AddComponent<MeshRenderer>();
		compass.AddComponent<GyroRotation>()
			.Set("targetTransform", whale)
			.Set("targetMask", new Vector3(0, 1, 0));

		GameObject splashes = Child(whale, "Water Air Particles", Vector3.zero);
		splashes.SetActive(false);
		var splashSound = Child(splashes.transform, "Splash Sound", Vector3.zero).AddComponent<AudioSource>();
		splashes.AddComponent<WhaleWaterAirParticles>()
			.Set("whalePhysics", whale.GetComponent<WhalePhysics>())
			.Set("waterSplashEffect", Child(splashes.transform, "Water Splash", Vector3.zero).AddComponent<ParticleSystem>())
			.Set("particelsPerSplashPointPerVelocity", AnimationCurve.Linear(0, 0, 10, 20))
			.Set("bubbleSplashEffect", Child(splashes.transform, "Bubble Splash", Vector3.zero).AddComponent<ParticleSystem>())
			.Set("splashDownClips", new[] { new AudioClip { name = "Splash Down" } })
			.Set("splashUpClips", new[] { new AudioClip { name = "Splash Up" } })
			.Set("splashAudioSource", splashSound);
		splashes.SetActive(true);
	}

	/// <summary>The black splash screen that fades out as the game starts, and the subtitle line.</summary>
	static void BuildScreenOverlays(Transform canvas)
	{
		GameObject subtitles = Ui("Subtitles", canvas);
		subtitles.SetActive(false);
		subtitles.AddComponent<SubtitleController>()
			.Set("subtitleText", Ui("Subtitle Text", subtitles.transform).AddComponent<Text>())
			.Set("fadeTime", 0.5f);
		subtitles.SetActive(true);

		GameObject splash = Ui("Splash Screen", canvas);
		splash.SetActive(false);
		splash.AddComponent<Image>();
		splash.AddComponent<SplashScreenFader>();
		splash.SetActive(true);
	}

	static GameObject Ui(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go;
	}
}
