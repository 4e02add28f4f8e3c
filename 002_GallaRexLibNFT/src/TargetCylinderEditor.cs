/*
 * Custom Inspector for TargetCylinder that keeps the object's scale uniform, edits the cylinder's
 * size fields through serialized properties and offers a dropdown of the image files in the
 * CylinderTargets streaming assets folder. OnEnable binds the properties, builds the file list and
 * rebuilds the mesh when a texture is already present. OnInspectorGUI rebuilds the mesh after a
 * size edit and calls UpdateTexture after a new pick.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace GallaRex.LibNFT
{
	[CustomEditor(typeof(TargetCylinder))]
	public class TargetCylinderEditor : Editor
	{
		const string HelpBoxMessage = "To add a new Cylinder Target, place it in a folder 'StreamingAssets/LibNFT/CylinderTargets'";
		private List<string> options = new List<string>();

		TargetCylinder targetCylinder;
		int index;
		Vector2 scrollPos;
		Rect imageRect;
		Vector3 scale;

		SerializedProperty topDiameterProp;
		SerializedProperty bottomDiameterProp;
		SerializedProperty sideLengthProp;
		SerializedProperty renderCylinderTargetProp;

		void OnEnable()
		{
			// Setup the SerializedProperties.
			topDiameterProp = serializedObject.FindProperty("topDiameter");
			bottomDiameterProp = serializedObject.FindProperty("bottomDiameter");
			sideLengthProp = serializedObject.FindProperty("sideLength");
			renderCylinderTargetProp = serializedObject.FindProperty("renderTarget");

			targetCylinder = target as TargetCylinder;
			scale = targetCylinder.transform.localScale;
			imageRect = new Rect(0, 0, 128, 128);
			string[] files = Directory.GetFiles(Application.streamingAssetsPath + "/LibNFT/CylinderTargets/", "*.*", SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".jpg") || s.ToLower().EndsWith(".png")).ToArray();
			foreach (string file in files)
			{
				options.Add(Path.GetFileName(file));
			}

			if (targetCylinder.targetName != null)
			{
				// A stored name that is missing from the folder gives -1, so the popup starts with
				// nothing selected.
				index = options.IndexOf(targetCylinder.targetName);
			}

			if(targetCylinder.Texture != null)
			{
				targetCylinder.UpdateMesh();
			}
		}

		public override void OnInspectorGUI()
		{
			// Only the first axis that differs from the cached scale is spread to all three. The
			// cache is then updated, so the later checks see no change.
			if (scale != targetCylinder.transform.localScale) //Uniform scaling
			{
				//Uniform scaling
				if (scale.x != targetCylinder.transform.localScale.x)
				{
					targetCylinder.transform.localScale = Vector3.one * targetCylinder.transform.localScale.x;
					scale = targetCylinder.transform.localScale;
				}
				if (scale.y != targetCylinder.transform.localScale.y)
				{
					targetCylinder.transform.localScale = Vector3.one * targetCylinder.transform.localScale.y;
					scale = targetCylinder.transform.localScale;
				}
				if (scale.z != targetCylinder.transform.localScale.z)
				{
					targetCylinder.transform.localScale = Vector3.one * targetCylinder.transform.localScale.z;
					scale = targetCylinder.transform.localScale;
				}
			}
			serializedObject.Update();
			EditorGUILayout.PropertyField(renderCylinderTargetProp);
			// The change check wraps only the three size fields, so toggling renderTarget above
			// does not rebuild the mesh.
			EditorGUI.BeginChangeCheck();
			EditorGUILayout.PropertyField(topDiameterProp);
			EditorGUILayout.PropertyField(bottomDiameterProp);
			EditorGUILayout.PropertyField(sideLengthProp);
			// Changes are applied before UpdateMesh runs, so the mesh is built from the values
			// just entered.
			serializedObject.ApplyModifiedProperties();

			if (EditorGUI.EndChangeCheck())
			{
				targetCylinder.UpdateMesh();
			}
			index = EditorGUILayout.Popup("Cylinder Target", index, options.ToArray());
			EditorGUILayout.HelpBox(HelpBoxMessage, MessageType.Info);
			if (index >= 0 && index < options.Count && index != options.IndexOf(targetCylinder.targetName))
			{
				targetCylinder.targetName = options[index];
				// SetDirty records the new name as a change to be saved.
				EditorUtility.SetDirty(targetCylinder);
				targetCylinder.UpdateTexture();
			}
			if (targetCylinder.Texture != null)
			{
				EditorGUILayout.BeginHorizontal();
				scrollPos = EditorGUILayout.BeginScrollView(scrollPos, GUILayout.Width(128), GUILayout.Height(128));
				EditorGUI.DrawPreviewTexture(imageRect, (Texture)targetCylinder.Texture, null, ScaleMode.ScaleToFit);
				EditorGUILayout.EndScrollView();
				EditorGUILayout.EndHorizontal();
			}
		}
	}
}
