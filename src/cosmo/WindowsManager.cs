/*
 * Tracks open windows on a stack and builds window instances from assigned prefabs under a given
 * parent. Update turns Escape into a close request: first for the top stacked window, otherwise
 * for the scene's base window unless an external plugin is showing. The Show…Window methods only
 * instantiate and place; they do not push. ShowHiddenWnd reactivates an existing window and pushes
 * it. Pop removes a window from any depth and keeps the rest in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{

    public class WindowsManager : MonoBehaviour

    {

        /// <summary>
        /// Set in Awake, so a later instance's Awake replaces it.
        /// </summary>
        static public WindowsManager Instance;

        /// <summary>
        /// The top is the most recently pushed window, which Escape targets first.
        /// </summary>
        public Stack<BaseWindow> ActiveWindows = new Stack<BaseWindow>();

        public BaseWindow SettingsPrefab;
        public BaseWindow TutorialWndLeftPrefab;
        public BaseWindow TutorialWndRightPrefab;
        public BaseWindow VersionToolTipPrefab;

        public BaseWindow PausePrefab;
        public BaseWindow UnitInfoPrefab;
        public BaseWindow ToolTipPrefab;

        public BaseWindow ResultScreenPrefab;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }

        void Update()
        {

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (ActiveWindows.Count > 0)
                {
                    // Peek leaves the window on the stack, so each press asks only one window to
                    // close.
                    ActiveWindows.Peek().CloseWndHandler();
                }
                else if (BaseSceneWindow.BaseInstance != null && !GameSettings.Instance.ExternalPluginIsShowing)
                {
                    BaseSceneWindow.BaseInstance.CloseWndHandler();
                }
            }
        }

        public void ShowHiddenWnd(BaseWindow wnd)
        {
            wnd.gameObject.SetActive(true);
            Push(wnd);
        }

        public BaseWindow ShowSettingsWindow(GameObject parent)
        {
            // Spawned at the origin, then given a zero local position, so it sits at the parent's
            // origin.
            var wnd = Instantiate(SettingsPrefab, Vector3.zero, Quaternion.identity) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            wnd.transform.localPosition = Vector3.zero;
            return wnd;
        }

        public BaseWindow ShowTutorialRightWindow(GameObject parent)
        {
            // The transform.parent setter keeps world position, so the window stays at the
            // parent's position. Scale is reset because re-parenting changes local scale to keep
            // world scale.
            var wnd = Instantiate(TutorialWndRightPrefab, parent.transform.position, Quaternion.identity) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            return wnd;
        }

        public BaseWindow ShowVersionToolTipWindow(GameObject parent)
        {
            var wnd = Instantiate(VersionToolTipPrefab, parent.transform.position, Quaternion.identity) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            return wnd;
        }

        public BaseWindow ShowPauseWindow(GameObject parent)
        {
            // With no position given, the window keeps the prefab's position, which survives
            // re-parenting.
            var wnd = Instantiate(PausePrefab) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            return wnd;
        }

        public BaseWindow ShowUnitInfoWindow(GameObject parent)
        {
            var wnd = Instantiate(UnitInfoPrefab) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            return wnd;
        }

        public BaseWindow ShowToolTipWindow(GameObject parent)
        {
            var wnd = Instantiate(ToolTipPrefab) as BaseWindow;
            wnd.transform.parent = parent.transform;
            wnd.transform.localScale = Vector3.one;
            return wnd;
        }

        public BaseWindow ShowResultScreenWindow()
        {
            // Not parented, so it stays at the scene root.
            var wnd = Instantiate(ResultScreenPrefab) as BaseWindow;
            return wnd;
        }

        public BaseWindow GetTopWindow()
        {
            if (ActiveWindows.Count > 0)
            {
                return ActiveWindows.Peek();
            }

            // An empty stack yields null, so callers must check.
            return null;
        }

        public void Push(BaseWindow wnd)
        {
            // Duplicates are ignored, so a window is in the stack at most once and a single Pop
            // removes it.
            if (!ActiveWindows.Contains(wnd))
            {
                ActiveWindows.Push(wnd);
            }
        }

        public void Pop(BaseWindow wnd)
        {
            if (ActiveWindows.Contains(wnd))
            {
                // The windows above it are lifted off and put back in their order.
                Stack<BaseWindow> above = new Stack<BaseWindow>();
                // The loop ends because Contains confirmed wnd is present. Example: stack A,B,C
                // with C on top; Pop(B) lifts C, removes B and restores C, leaving A,C.
                while (ActiveWindows.Peek() != wnd)
                    above.Push(ActiveWindows.Pop());
                ActiveWindows.Pop();
                while (above.Count > 0)
                    ActiveWindows.Push(above.Pop());
            }
        }

        public void ClearStack()
        {
            if (ActiveWindows.Count > 0)
            {
                // Entries are only dropped; the windows are not closed or deactivated.
                ActiveWindows.Clear();

            }

        }

    }
}
