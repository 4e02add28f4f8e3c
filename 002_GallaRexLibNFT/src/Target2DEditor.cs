/*
 * Custom Inspector for Target2D that keeps the object's scale uniform, offers a dropdown of the
 * image files in the ImageTargets streaming assets folder and previews the chosen texture.
 * OnEnable builds the file list once and finds where the stored name sits in it. OnInspectorGUI
 * then writes a new pick back to targetName and calls OnDrawTexture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace GallaRex.LibNFT{
	[CustomEditor(typeof(Target2D))]
	public class Target2DEditor : Editor {
		const string HelpBoxMessage = "To add a new Image Target, place it in a folder 'StreamingAssets/LibNFT/ImageTargets'";
		private List<string> options = new List<string>();

		Target2D target2D;
		int index;
		Vector2 scrollPos;
		Rect imageRect;
		Vector3 scale;

		void OnEnable(){
			target2D = target as Target2D;
			scale = target2D.transform.localScale;
			imageRect = new Rect (0,0,128,128);
			// Only top-level files are listed, and the extension test runs on a lowercased path,
			// so 'Logo.PNG' matches as well as 'logo.png'.
			string[] files = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath,"LibNFT/ImageTargets/"), "*.*", SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".png")).ToArray();
			foreach (string file in files) {
				options.Add(Path.GetFileName (file));
			}
			if(target2D.targetName != null){
				index = options.IndexOf (target2D.targetName);
			}
		}

		public override void OnInspectorGUI(){
			// The first axis that differs from the cached scale is copied to all three. For
			// example, going from (1,1,1) to (2,3,1), x wins and the result is (2,2,2), after
			// which y and z already match the cache.
			if(scale != target2D.transform.localScale) //Uniform Scaling
			{
				//Uniform scaling
				if (scale.x != target2D.transform.localScale.x)
				{
					target2D.transform.localScale = Vector3.one*target2D.transform.localScale.x;
					scale = target2D.transform.localScale;
				}
				if (scale.y != target2D.transform.localScale.y)
				{
					target2D.transform.localScale = Vector3.one*target2D.transform.localScale.y;
					scale = target2D.transform.localScale;
				}
				if (scale.z != target2D.transform.localScale.z)
				{
					target2D.transform.localScale = Vector3.one*target2D.transform.localScale.z;
					scale = target2D.transform.localScale;
				}
			}
			DrawDefaultInspector ();
			index = EditorGUILayout.Popup ("Image Target", index, options.ToArray ());
			EditorGUILayout.HelpBox(HelpBoxMessage, MessageType.Info);
			if(index >= 0 && index < options.Count && index != options.IndexOf(target2D.targetName)){
				target2D.targetName = options[index];
				EditorUtility.SetDirty(target2D);
				target2D.OnDrawTexture ();
			}
			if (target2D.Texture != null) {
				EditorGUILayout.BeginHorizontal ();
				scrollPos = EditorGUILayout.BeginScrollView (scrollPos, GUILayout.Width (128), GUILayout.Height (128));
				EditorGUI.DrawPreviewTexture (imageRect, (Texture)target2D.Texture, null, ScaleMode.ScaleToFit);
				EditorGUILayout.EndScrollView ();
				EditorGUILayout.EndHorizontal ();
			}
		}

	}
}
