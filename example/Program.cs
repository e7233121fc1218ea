// The host's part of a start: what the engine and the start scene would give the scripts.
// Run from the project's root, where Assets/ is: dotnet run --project example
using System.IO;
using UnityEngine;
using UnityEngine.UI;

Application.dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";

new GameObject("Main Camera").AddComponent<Camera>();

GameObject splashTransition = new GameObject("SplashTransition");
SplashBehaviour splash = splashTransition.AddComponent<SplashBehaviour>();
splash.image = splashTransition.AddComponent<RawImage>();
splash.camera = new GameObject("SplashCamera").AddComponent<Camera>();
GameObject logo = new GameObject("Logo");
logo.AddComponent<Spine.Unity.SkeletonGraphic>();
splash.logo = logo.AddComponent<SpineUtil>();
splash.m_ProgressBar = new GameObject("ProgressBar").AddComponent<Slider>();

new GameObject("GameMain").AddComponent<GameMain>();

Engine.Run();
