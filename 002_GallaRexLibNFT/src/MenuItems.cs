/*
 * Adds editor menu commands that build LibNFT scene objects and find the shared configuration
 * asset. Each GameObject command creates a named object, attaches the components it needs and
 * selects it so the Inspector shows it at once. The configuration command loads the asset from
 * Resources and creates it only when none is found.
 */
using UnityEditor;
using UnityEngine;

namespace GallaRex.LibNFT
{
	public static class MenuItems
	{
		[MenuItem("GameObject/LibNFT/ARCamera", false, 10)]
		static void createARCamera()
		{
			GameObject go = new GameObject("ARCamera");
			go.AddComponent<Camera>();
			go.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
			go.GetComponent<Camera>().backgroundColor = new Color(0f, 0f, 0f);
			// Depth 1 makes this camera render after any camera with a lower depth.
			go.GetComponent<Camera>().depth = 1;
			go.GetComponent<Camera>().renderingPath = RenderingPath.Forward;
			go.AddComponent<ARCamera>();
			Selection.activeGameObject = go;
		}
		[MenuItem("GameObject/LibNFT/ARSession", false, 10)]
		static void createARSession()
		{
			GameObject go = new GameObject("ARSession");
			go.AddComponent<ARSession>();
			Selection.activeGameObject = go;
		}

		[MenuItem("GameObject/LibNFT/Target2D", false, 10)]
		static void createTarget2D()
		{
			GameObject go = new GameObject("Target2D");
			go.AddComponent<Target2D>();
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			Selection.activeGameObject = go;
		}
		[MenuItem("GameObject/LibNFT/TargetCylinder", false, 10)]
		static void createTargetCylinder(){
			GameObject go = new GameObject("TargetCylinder");
			go.AddComponent<TargetCylinder>();
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			Selection.activeGameObject = go;
		}

		[MenuItem("Window/LibNFT/Configuration", false, 10)]
		static void CreateConfiguration()
		{
			LibNFTConfiguration config = Resources.Load<LibNFTConfiguration>("LibNFTConfiguration");

			if(!config)
			{
				config = ScriptableObject.CreateInstance<LibNFTConfiguration>();
				// Saving under a Resources folder with the same name lets the Resources.Load call
				// above find this asset later instead of creating another one.
				AssetDatabase.CreateAsset(config, "Assets/LibNFT/Resources/LibNFTConfiguration.asset");
				AssetDatabase.SaveAssets();
			}
			EditorUtility.FocusProjectWindow();
			Selection.activeObject = config;
		}
	}
}
