/*
 * Removes GameObjects whose names contain configured fragments from the active Unity scene, as a
 * BepInEx plugin. Awake binds three config entries and starts a coroutine that, on a repeating
 * timer, rebuilds the fragment list and walks each root's transform tree depth-first. A matching
 * object is destroyed and its subtree is not walked further, and config values are reread on every
 * pass.
 */
using BepInEx;
using BepInEx.Configuration;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NoAbomination
{
    [BepInPlugin("zenmera.sulfur.no_abomination", "No Abomination", "1.0.1")]
    public sealed class Plugin : BaseUnityPlugin
    {
        private ConfigEntry<string> blockedNames;
        private ConfigEntry<float> scanInterval;
        private ConfigEntry<bool> logRemovals;

        private void Awake()
        {
            blockedNames = Config.Bind(
                "General",
                "BlockedNames",
                "Abomination",
                "Comma-separated GameObject name fragments to remove.");

            scanInterval = Config.Bind(
                "General",
                "ScanIntervalSeconds",
                2.0f,
                "How often to scan the active scene.");

            logRemovals = Config.Bind(
                "General",
                "LogRemovals",
                false,
                "Log removed objects to BepInEx/LogOutput.log.");

            // The entries are bound before this because StartCoroutine runs RemoveLoop up to its
            // first yield at once, and that first scan already reads them.
            StartCoroutine(RemoveLoop());
            Logger.LogInfo("No Abomination loaded.");
        }

        private IEnumerator RemoveLoop()
        {
            while (true)
            {
                RemoveBlockedObjectsInActiveScene();
                // Clamped so an interval of 0 or below waits 0.5 s instead of scanning every
                // frame.
                yield return new WaitForSeconds(Mathf.Max(0.5f, scanInterval.Value));
            }
        }

        private void RemoveBlockedObjectsInActiveScene()
        {
            // Empty or whitespace fragments are dropped, so "Abomination, ,Boss" gives two targets
            // and an empty setting removes nothing.
            string[] targets = blockedNames.Value
                .Split(',')
                .Select(x => x.Trim())
                .Where(x => x.Length > 0)
                .ToArray();

            if (targets.Length == 0)
                return;

            Scene scene = SceneManager.GetActiveScene();

            // Only the active scene's roots are walked, so objects in other loaded scenes are left
            // alone.
            if (!scene.IsValid() || !scene.isLoaded)
                return;

            GameObject[] roots = scene.GetRootGameObjects();

            foreach (GameObject root in roots)
            {
                CheckTransformRecursive(root.transform, targets);
            }
        }

        private void CheckTransformRecursive(Transform transform, string[] targets)
        {
            if (transform == null)
                return;

            GameObject current = transform.gameObject;

            if (MatchesBlockedName(current.name, targets))
            {
                if (logRemovals.Value)
                    Logger.LogInfo("Removing blocked object: " + GetPath(current));

                // Destroy is deferred to the end of the frame, and the early return skips
                // children, which go with their parent.
                Destroy(current);
                return;
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                CheckTransformRecursive(transform.GetChild(i), targets);
            }
        }

        private static bool MatchesBlockedName(string objectName, string[] targets)
        {
            objectName = CleanName(objectName);

            foreach (string target in targets)
            {
                // Case-insensitive substring test: "abominationSpawner(Clone)" cleans to
                // "abominationSpawner" and matches "Abomination".
                if (objectName.IndexOf(target, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }

            return false;
        }

        private static string CleanName(string name)
        {
            return (name ?? string.Empty)
                .Replace("(Clone)", string.Empty)
                .Trim();
        }

        private static string GetPath(GameObject go)
        {
            string path = go.name;
            Transform parent = go.transform.parent;

            while (parent != null)
            {
                // Each ancestor is prepended, giving a root-first path such as
                // "Level/Enemies/Abomination".
                path = parent.name + "/" + path;
                parent = parent.parent;
            }

            return path;
        }
    }
}
