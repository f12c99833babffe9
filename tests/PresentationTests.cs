using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// The small visual components, each run through its own lifecycle on the engine stand-in.
/// </summary>
public class PresentationTests
{
	public PresentationTests() { Engine.Reset(); }

	[Fact]
	public void FadeOutAndInMoveAlphaOverTime()
	{
		Fade fade = new GameObject("Fade").AddComponent<Fade>();
		MeshRenderer overlay = fade.GetComponent<MeshRenderer>();
		int calls = 0;
		// Fading in while already clear calls back at once and leaves the renderer off.
		fade.In(1f, () => calls++);
		Assert.Equal((1, false), (calls, overlay.enabled));

		// Out starts at alpha 0 with the renderer on. After 0.5 s of a 1 s fade the alpha is 0.5.
		fade.Out(1f, () => calls++);
		Assert.Equal((0f, true), (fade.color.a, overlay.enabled));
		Engine.Step(0.25f);
		Engine.Step(0.25f);
		Assert.Equal((0.5f, 1), (fade.color.a, calls));
		Engine.Step(0.25f);
		Engine.Step(0.25f);
		Assert.Equal((1f, 2), (fade.color.a, calls));
		// The mesh's vertex colours carry the alpha too, so 1 becomes 255.
		Assert.Equal(255, fade.GetComponent<MeshFilter>().mesh.colors32[0].a);
		// Out on an overlay that is already opaque calls back without stepping.
		fade.Out(1f, () => calls++);
		Assert.Equal(3, calls);

		// This In lasts 0.5 s, so each 0.25 s step removes half the alpha. At 0 it calls back and
		// turns the renderer off.
		fade.In(0.5f, () => calls++);
		Engine.Step(0.25f);
		Assert.Equal((0.5f, true), (fade.color.a, overlay.enabled));
		Engine.Step(0.25f);
		Assert.Equal((0f, 4, false), (fade.color.a, calls, overlay.enabled));
	}

	[Fact]
	public void FadeTurnedMidwayDropsTheFirstCallback()
	{
		Fade fade = new GameObject("Fade").AddComponent<Fade>();
		bool outDone = false, inDone = false;
		fade.Out(1f, () => outDone = true);
		Engine.Step(0.5f);
		// The new fade replaces the running Out, so Out's callback never runs. A zero-length In
		// still finishes on a step.
		fade.In(0f, () => inDone = true);
		Engine.Step(0.5f);
		Engine.Step(0.5f);
		Assert.Equal((false, true, 0f), (outDone, inDone, fade.color.a));
	}

	static Material Sheet(int width, int height)
	{
		return new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Engine.CreateTexture("sheet", width, height) };
	}

	static SpriteSheet MakeSheet(int num, params Material[] materials)
	{
		GameObject go = new GameObject("Sheet");
		// AddComponent on an inactive object defers Awake and OnEnable until activation, so the
		// sheet sees every field set below.
		go.SetActive(false);
		SpriteSheet sheet = go.AddComponent<SpriteSheet>();
		sheet.materials = materials;
		sheet.size = new Vector2(128f, 128f);
		sheet.center = new Vector2(64f, 0f);
		sheet.num = num;
		sheet.interval = 0.1f;
		go.SetActive(true);
		return sheet;
	}

	static float[] Uv(SpriteSheet sheet)
	{
		return sheet.GetComponent<MeshFilter>().mesh.uv.SelectMany(v => new[] { v.x, v.y }).ToArray();
	}

	[Fact]
	public void SpriteSheetPlaysFramesAcrossTwoMaterials()
	{
		Material wide = Sheet(256, 128), single = Sheet(128, 128);
		SpriteSheet sheet = MakeSheet(3, wide, single);
		MeshRenderer r = sheet.GetComponent<MeshRenderer>();
		// A size of 128x128 with centre (64, 0) puts x from -64 to 64 and y from 0 to 128.
		Assert.Equal(new[] { -64f, 0f, 64f, 0f, -64f, 128f, 64f, 128f }, sheet.GetComponent<MeshFilter>().mesh.vertices.SelectMany(v => new[] { v.x, v.y }));
		var seen = new List<(Material, float[])> { (r.sharedMaterial, Uv(sheet)) };
		for (int i = 0; i < 3; i++) {
			Engine.Step(0.1f);
			seen.Add((r.sharedMaterial, Uv(sheet)));
		}
		// Frames run through each material in turn. The 256-wide sheet gives two 128 cells and the
		// 128 sheet gives one, then num 3 wraps back to the first.
		Assert.Equal(new[] { wide, wide, single, wide }, seen.Select(s => s.Item1));
		// The left half of the wide sheet is u 0 to 0.5.
		Assert.Equal(new[] { 0f, 0f, 0.5f, 0f, 0f, 1f, 0.5f, 1f }, seen[0].Item2);
		Assert.Equal(new[] { 0.5f, 0f, 1f, 0f, 0.5f, 1f, 1f, 1f }, seen[1].Item2);
		Assert.Equal(new[] { 0f, 0f, 1f, 0f, 0f, 1f, 1f, 1f }, seen[2].Item2);
		Assert.Equal(seen[0].Item2, seen[3].Item2);
	}

	[Fact]
	public void SpriteSheetTweensItsColour()
	{
		SpriteSheet sheet = MakeSheet(1, Sheet(128, 128));
		sheet.BeginTweenColor(Color.white, new Color(1f, 0f, 0f, 0f), 1f);
		Engine.Step(0.5f);
		Mesh mesh = sheet.GetComponent<MeshFilter>().mesh;
		// Halfway through 1 s, white to transparent red is (1, 0.5, 0.5, 0.5) on every vertex.
		Assert.Equal(new Color(1f, 0.5f, 0.5f, 0.5f), mesh.colors[3]);
		Engine.Step(0.5f);
		Assert.Equal(new Color(1f, 0f, 0f, 0f), mesh.colors[0]);
		// The tween component turns itself off once it reaches the end colour.
		Assert.False(sheet.GetComponent<SpriteSheetTweenColor>().enabled);
	}

	static Transform Bone(string name, float z)
	{
		Transform bone = new GameObject(name).transform;
		bone.localPosition = new Vector3(0f, 0f, z);
		return bone;
	}

	/// <summary>A one-triangle part at x = x0 whose vertices weigh on the given bone indices.</summary>
	static void Part(GameObject root, float x0, float vz, Transform[] bones, BoneWeight weight, Material material = null)
	{
		GameObject go = new GameObject("Part" + x0);
		go.transform.parent = root.transform;
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(x0, 0f, vz), new Vector3(x0 + 1f, 0f, 0f), new Vector3(x0, 1f, 0f) };
		mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) };
		mesh.triangles = new[] { 0, 1, 2 };
		mesh.boneWeights = new[] { weight, weight, weight };
		// One default bind pose per bone, since only the count is checked.
		mesh.bindposes = new Matrix4x4[bones.Length];
		SkinnedMeshRenderer r = go.AddComponent<SkinnedMeshRenderer>();
		r.sharedMesh = mesh;
		r.bones = bones;
		r.sharedMaterial = material;
	}

	static SkinnedMeshRenderer Sort(GameObject root)
	{
		root.AddComponent<SkinnedMeshSorter>();
		// The sorter merges on its first frame, leaving a single renderer under the root.
		Engine.Step();
		return Assert.Single(root.GetComponentsInChildren<SkinnedMeshRenderer>());
	}

	[Fact]
	public void SkinnedMeshSorterMergesPartsFarthestFirst()
	{
		GameObject chara = new GameObject("Chara");
		Material skin = new Material(Shader.Find("Unlit/Texture"));
		// Bones are matched by name, so the first part's Hip at z 1 becomes headHip at index 1.
		// Depths are part 20 at 0.5·9 + 0.5·5 = 7, part 30 at 3 and part 10 at 1, hence 20, 30,
		// 10.
		Transform headHip = Bone("Hip", 9f), neck = Bone("Neck", 5f), hand = Bone("Hand", 3f);
		Part(chara, 10f, 0f, new[] { Bone("Hip", 1f) }, new BoneWeight { weight0 = 1f });
		Part(chara, 20f, 0f, new[] { headHip, neck }, new BoneWeight { boneIndex0 = 1, weight0 = 0.5f, boneIndex1 = 0, weight1 = 0.5f }, skin);
		Part(chara, 30f, 0f, new[] { hand }, new BoneWeight { weight0 = 1f });

		SkinnedMeshRenderer merged = Sort(chara);
		Mesh mesh = merged.sharedMesh;
		Assert.Equal("Chara_Mesh", merged.name);
		Assert.Equal(new[] { 20f, 30f, 10f }, new[] { mesh.vertices[0].x, mesh.vertices[3].x, mesh.vertices[6].x });
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, mesh.triangles);
		// Bones are listed as the sorted parts first use them. Part 20 weighs boneIndex0 on neck,
		// so neck comes first.
		Assert.Equal(new[] { neck, headHip, hand }, merged.bones);
		Assert.Equal(new[] { (0, 1), (0, 1), (0, 1), (2, 0), (2, 0), (2, 0), (1, 0), (1, 0), (1, 0) },
			mesh.boneWeights.Select(w => (w.boneIndex0, w.boneIndex1)));
		Assert.Equal(3, mesh.bindposes.Length);
		Assert.Same(skin, merged.sharedMaterial);
		Assert.False(merged.castShadows);
	}

	/// <summary>The viewport camera's rect (x, y, width, height) and orthographic size.</summary>
	static float[] View(UIViewport viewport)
	{
		Camera cam = viewport.GetComponent<Camera>();
		return new[] { cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height, cam.orthographicSize };
	}

	static void Near(float[] want, float[] got)
	{
		Assert.Equal(want.Length, got.Length);
		// Compared to 5 decimal places, because the rect comes out of float division.
		for (int i = 0; i < want.Length; i++) Assert.Equal(want[i], got[i], 5);
	}

	[Fact]
	public void UIViewportFollowsItsCorners()
	{
		Engine.Reset(new EngineSettings { ScreenWidth = 1000, ScreenHeight = 800 });
		Camera ui = new GameObject("UICamera").AddComponent<Camera>();
		ui.orthographicSize = 4f;
		Engine.MarkMainCamera(ui);
		UIViewport viewport = new GameObject("MapCamera").AddComponent<UIViewport>();
		viewport.fullSize = 2f;
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.localPosition = new Vector3(-4f, 2f, 0f);
		Engine.Step();
		Near(new[] { 0f, 0f, 1f, 1f, 5f }, View(viewport));

		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.localPosition = new Vector3(0f, -2f, 0f);
		Engine.Step();
		// The UI camera's view is 10 by 8 (half-height 4, aspect 1000/800). Corners (-4, 2) and
		// (0, -2) give x (−4+5)/10 = 0.1, y (−2+4)/8 = 0.25, width 4/10 = 0.4 and height 4/8 =
		// 0.5. The size is fullSize 2 × 0.5 = 1.
		Near(new[] { 0.1f, 0.25f, 0.4f, 0.5f, 1f }, View(viewport));
		viewport.bottomRight.localPosition = new Vector3(4f, -2f, 0f);
		Engine.Step();
		// Only the width changes, to 8/10 = 0.8. The height, and so the size, stays the same.
		Near(new[] { 0.1f, 0.25f, 0.8f, 0.5f, 1f }, View(viewport));
	}

	[Fact]
	public void WidgetChangeCheckerMarksAColourChange()
	{
		UIWidgetChangeChecker checker = new GameObject("Label").AddComponent<UIWidgetChangeChecker>();
		UIWidget widget = checker.GetComponent<UIWidget>();
		Engine.Step();
		Assert.False(widget.changed);
		widget.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		// The colour change is noticed on the next frame.
		Engine.Step();
		Assert.True(widget.changed);
	}

	[Fact]
	public void GLDrawDrawsLinesInPairs()
	{
		Vector3 a = new Vector3(0f, 0f, 0f), b = new Vector3(1f, 2f, 3f), c = new Vector3(4f, 5f, 6f);
		GLDraw.DrawLine(a, b, Color.white);
		GLDraw.DrawLines(new List<Vector3> { a, b, b, c }, Color.white);
		// DrawLines takes the list as consecutive pairs, a-b then b-c, and each call is recorded
		// as one batch.
		Assert.Equal(new[] { new[] { a, b }, new[] { a, b, b, c } }, Engine.GlLines);
	}

	// ---- rules ----

	[Fact]
	public void SpriteSheetCutsCellsLeftToRightTopRowFirst()
	{
		// 4x2 cells of 128: frame 5 is the second of the lower row.
		SpriteSheet sheet = MakeSheet(8, Sheet(512, 256));
		for (int i = 0; i < 5; i++) Engine.Step(0.1f);
		Near(new[] { 0.25f, 0f, 0.5f, 0f, 0.25f, 0.5f, 0.5f, 0.5f }, Uv(sheet));
	}

	[Fact]
	public void SkinnedMeshSorterOrdersByAveragedBoneDepth()
	{
		// A part with no bones keeps z 0: it goes between the parts on bones at z 2 and -2.
		GameObject chara = new GameObject("Chara");
		Part(chara, 0f, 0f, new Transform[0], new BoneWeight());
		Part(chara, 10f, 0f, new[] { Bone("Near", -2f) }, new BoneWeight { weight0 = 1f });
		Part(chara, 20f, 0f, new[] { Bone("Far", 2f) }, new BoneWeight { weight0 = 1f });
		Mesh mesh = Sort(chara).sharedMesh;
		Assert.Equal(new[] { 20f, 0f, 10f }, new[] { mesh.vertices[0].x, mesh.vertices[3].x, mesh.vertices[6].x });
	}

	[Fact]
	public void UIViewportRectIsTheCornersOnTheSourceScreen()
	{
		Engine.Reset(new EngineSettings { ScreenWidth = 1000, ScreenHeight = 800 });
		Camera ui = new GameObject("UICamera").AddComponent<Camera>();
		ui.orthographicSize = 4f;
		UIViewport viewport = new GameObject("MapCamera").AddComponent<UIViewport>();
		viewport.sourceCamera = ui;
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.localPosition = new Vector3(-5f, 4f, 0f);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.localPosition = new Vector3(5f, -4f, 0f);
		Engine.Step();
		// The source camera's whole screen: the rect stays (0, 0, 1, 1), the size follows.
		Near(new[] { 0f, 0f, 1f, 1f, 1f }, View(viewport));
	}
}
