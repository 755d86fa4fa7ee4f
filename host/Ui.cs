using UnityEngine;

namespace Host
{
    // Plain NGUI pieces for the scene builders. A scene's root is made inactive, so that the
    // builder fills every inspector field before Awake runs, as Unity does when it loads a scene;
    // the builder activates it at the end. UI coordinates are screen pixels from the centre.
    public static class Ui
    {
        // A UI root with an orthographic camera that sees it and turns taps into NGUI messages;
        // the scene's main camera where there is no other.
        public static GameObject Root(string name, bool mainCamera = false)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.AddComponent<UIRoot>();
            root.AddComponent<UIPanel>();
            Camera cam = Camera(root, "Camera", 1, 1000f);
            cam.gameObject.AddComponent<UICamera>();
            if (mainCamera)
                cam.gameObject.tag = "MainCamera";
            return root;
        }

        // An orthographic camera in front of the UI, one unit a pixel.
        public static Camera Camera(GameObject parent, string name, float depth, float far)
        {
            GameObject camObj = Node(parent, name, 0, 0);
            camObj.transform.localPosition = new Vector3(0, 0, -100);
            Camera cam = camObj.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = Screen.height / 2f;
            cam.nearClipPlane = 0.1f;
            cam.farClipPlane = far;
            cam.depth = depth;
            return cam;
        }

        public static GameObject Node(GameObject parent, string name, float x, float y)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.layer = parent.layer;
                go.transform.parent = parent.transform;
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static T Add<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            return Node(parent, name, x, y).AddComponent<T>();
        }

        public static UILabel Label(GameObject parent, string name, string text, float x, float y)
        {
            UILabel label = Add<UILabel>(parent, name, x, y);
            label.text = text;
            return label;
        }

        public static UISprite Sprite(GameObject parent, string name, float x, float y, int w, int h)
        {
            UISprite sprite = Add<UISprite>(parent, name, x, y);
            sprite.SetDimensions(w, h);
            return sprite;
        }

        public static UITexture Texture(GameObject parent, string name, float x, float y, int w, int h)
        {
            UITexture texture = Add<UITexture>(parent, name, x, y);
            texture.SetDimensions(w, h);
            return texture;
        }

        // A tappable sprite with a collider of its size and a label child named "Label".
        public static UIButtonClick Button(GameObject parent, string name, string text, float x, float y, int w = 160, int h = 50)
        {
            UISprite sprite = Sprite(parent, name, x, y, w, h);
            BoxCollider box = sprite.gameObject.AddComponent<BoxCollider>();
            box.size = new Vector3(w, h, 1);
            if (text != null)
                Label(sprite.gameObject, "Label", text, 0, 0);
            return sprite.gameObject.AddComponent<UIButtonClick>();
        }
    }
}
