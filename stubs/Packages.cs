// Stand-in for the Unity packages the scripts use: the Input System, scene management, UI and
// TextMeshPro.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private object value;
        public InputValue(object value) { this.value = value; }
        public T Get<T>() => (T)value;
    }

    public class PlayerInput : MonoBehaviour
    {
        public void SwitchCurrentControlScheme(string controlScheme, Gamepad device)
        {
            device.user = this;
        }
    }

    public class Gamepad
    {
        public static List<Gamepad> all = new List<Gamepad>();
        internal PlayerInput user;

        //Does an action of the paired player's control scheme: the player gets On<action>, as with "Send Messages"
        public void Perform(string action, object value)
        {
            user?.gameObject.SendMessage("On" + action, new InputValue(value));
        }
    }

    public class Keyboard
    {
        public static Keyboard current = new Keyboard();
        public KeyControl spaceKey = new KeyControl();
    }

    public class KeyControl
    {
        public bool wasPressedThisFrame;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        //Told the name of each scene that is loaded
        public static Action<string> sceneLoaded;

        //No scene but the example's exists: the current one is unloaded and the name passed on
        public static void LoadScene(string sceneName)
        {
            PlayerLoop.Unload();
            sceneLoaded?.Invoke(sceneName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
