#:project src/NoAbomination.csproj
#:property PublishAot=false
using NoAbomination;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.SetActiveScene(SceneManager.CreateScene("Level"));
Transform enemies = new GameObject("Enemies").transform;
new GameObject("Abomination(Clone)", enemies);
new GameObject("Ghoul(Clone)", enemies);
new GameObject("Player");
new GameObject("Manager").AddComponent<Plugin>();
Engine.Run(10);

// Starting at -1 prints each root's own name first, then its direct children indented.
foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
    for (int i = -1; i < root.transform.childCount; i++)
        Console.WriteLine(i < 0 ? root.name : "  " + root.transform.GetChild(i).name);
