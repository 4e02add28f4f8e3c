// The host's part, done as Unity's editor and player would do it: the menu items clicked, each
// target's inspector opened and its image picked, play mode entered, a few frames stepped with
// what the project's code produced printed, play mode left.
using System;
using System.IO;
using GallaRex.LibNFT;
using UnityEditor;
using UnityEngine;

Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");

EditorApplication.ExecuteMenuItem("Window/LibNFT/Configuration");
EditorApplication.ExecuteMenuItem("GameObject/LibNFT/ARCamera");
var camera = Selection.activeGameObject.GetComponent<Camera>();
EditorApplication.ExecuteMenuItem("GameObject/LibNFT/ARSession");
EditorApplication.ExecuteMenuItem("GameObject/LibNFT/Target2D");
var target2D = Selection.activeGameObject.GetComponent<Target2D>();
EditorApplication.ExecuteMenuItem("GameObject/LibNFT/TargetCylinder");
var targetCylinder = Selection.activeGameObject.GetComponent<TargetCylinder>();

var inspector = Editor.CreateEditor(target2D);
EditorGUILayout.UserPicks("poster.png");
inspector.OnInspectorGUI();
inspector = Editor.CreateEditor(targetCylinder);
EditorGUILayout.UserPicks("label.png");
inspector.OnInspectorGUI();
EditorGUILayout.UserTypes("bottomDiameter", 65f); // as wide as the top: a cylinder
inspector.OnInspectorGUI();
Console.WriteLine($"Target2D '{target2D.targetName}': {target2D.Texture.width}x{target2D.Texture.height}, mesh {target2D.GetComponent<MeshFilter>().mesh.name}");
Console.WriteLine($"TargetCylinder '{targetCylinder.targetName}': mesh {targetCylinder.GetComponent<MeshFilter>().mesh?.name}");

EditorApplication.isPlaying = true;
for (int frame = 1; frame <= 3; frame++)
{
    EditorApplication.Step();
    Console.WriteLine($"-- frame {frame}");
    Console.Write($"camera projection:\n{camera.projectionMatrix}");
    var background = camera.transform.GetChild(0);
    Console.WriteLine($"background plane: position {background.localPosition}, rotation {background.localRotation}, scale {background.localScale}");
    foreach (var target in new Component[] { target2D, targetCylinder })
        Console.WriteLine($"{target.name}: active {target.gameObject.activeSelf}, position {target.transform.localPosition}, rotation {target.transform.localRotation}");
}
EditorApplication.isPlaying = false;
