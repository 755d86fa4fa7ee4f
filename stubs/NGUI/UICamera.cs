// Stand-in for NGUI 3.x's UICamera (written for this project): put on a camera, it turns a press and release of the
// mouse or first touch over a collider into OnPress(true), OnPress(false) and OnClick messages to that collider's
// GameObject. The UICamera with the highest camera depth looks first; when its ray hits nothing, the next one tries.
// UICamera.Tap delivers the same three messages to an object at once, for the host's "click" command.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;
    public static RaycastHit lastHit;
    public static GameObject hoveredObject;

    static readonly List<UICamera> active = new List<UICamera>();
    static GameObject pressed;

    Camera mCam;

    Camera cachedCamera
    {
        get
        {
            if (mCam == null) mCam = GetComponent<Camera>();
            return mCam;
        }
    }

    void OnEnable()
    {
        if (!active.Contains(this)) active.Add(this);
    }

    void OnDisable()
    {
        active.Remove(this);
    }

    static List<UICamera> Ordered()
    {
        List<UICamera> list = new List<UICamera>();
        foreach (UICamera uc in active)
            if (uc != null && uc.enabled && uc.gameObject.activeInHierarchy && uc.cachedCamera != null && uc.cachedCamera.enabled)
                list.Add(uc);
        // Stable: among equal depths the one enabled first goes first.
        for (int i = 1; i < list.Count; i++)
        {
            UICamera x = list[i];
            int j = i - 1;
            while (j >= 0 && list[j].cachedCamera.depth < x.cachedCamera.depth) { list[j + 1] = list[j]; j--; }
            list[j + 1] = x;
        }
        return list;
    }

    void Update()
    {
        List<UICamera> order = Ordered();
        if (order.Count == 0 || order[0] != this) return;

        bool down, up;
        Vector3 pos;
        if (Input.touchCount > 0)
        {
            Touch t = Input.touches[0];
            down = t.phase == TouchPhase.Began;
            up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            pos = new Vector3(t.position.x, t.position.y, 0f);
        }
        else
        {
            down = Input.GetMouseButtonDown(0);
            up = Input.GetMouseButtonUp(0);
            pos = Input.mousePosition;
        }

        if (down)
        {
            GameObject go = Raycast(order, pos);
            hoveredObject = go;
            pressed = go;
            if (go != null) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        if (up)
        {
            GameObject was = pressed;
            pressed = null;
            GameObject go = Raycast(order, pos);
            hoveredObject = go;
            if (was != null)
            {
                was.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                if (go == was) was.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    static GameObject Raycast(List<UICamera> order, Vector3 screenPos)
    {
        foreach (UICamera uc in order)
        {
            Camera cam = uc.cachedCamera;
            Rect r = cam.rect;
            float vx = screenPos.x / Screen.width, vy = screenPos.y / Screen.height;
            if (vx < r.x || vy < r.y || vx > r.x + r.width || vy > r.y + r.height) continue;

            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, cam.farClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers))
            {
                currentCamera = cam;
                lastHit = hit;
                return hit.collider.gameObject;
            }
        }
        return null;
    }

    public static void Tap(GameObject go)
    {
        if (go == null) return;
        List<UICamera> order = Ordered();
        foreach (UICamera uc in order)
        {
            if ((uc.cachedCamera.cullingMask & (1 << go.layer)) != 0)
            {
                currentCamera = uc.cachedCamera;
                break;
            }
        }
        hoveredObject = go;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
