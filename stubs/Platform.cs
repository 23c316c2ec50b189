// Stand-in for the VR platform that loads this library, which can't run here: only what src/ calls.
using UnityEngine;

namespace Varwin
{
    public enum GameMode { Edit, Preview, View }

    public enum PlatformMode { Desktop, Vr }

    public static class ProjectData
    {
        public static GameMode GameMode { get; set; }
        public static PlatformMode PlatformMode { get; set; }
        public static bool IsDesktopEditor => GameMode == GameMode.Edit && PlatformMode == PlatformMode.Desktop;
    }

    /// <summary>The platform's wrapper around an object's GameObject.</summary>
    public class Wrapper
    {
        private readonly GameObject _gameObject;
        public Wrapper(GameObject gameObject) => _gameObject = gameObject;
        public GameObject GetGameObject() => _gameObject;
    }
}

namespace Varwin.Public
{
    // Calls the platform makes: on a mode switch, when a hand grabs the object and when it lets go.
    public interface ISwitchModeSubscriber { void OnSwitchMode(GameMode newMode, GameMode oldMode); }

    public interface IGrabStartAware { void OnGrabStart(Consts.GrabingContext context); }

    public interface IGrabEndAware { void OnGrabEnd(); }

    public interface IVarwinInputAware { }
}

namespace Varwin.Consts
{
    public class GrabingContext
    {
        /// <summary>The grabbing hand.</summary>
        public GameObject GameObject { get; set; }
    }
}

namespace Varwin.PlatformAdapter
{
    /// <summary>The platform's input; the host hands in the player rig.</summary>
    public class InputAdapter
    {
        public static InputAdapter Instance { get; set; }
        public PlayerController PlayerController { get; set; }
    }

    public class PlayerController { public PlayerNodes Nodes { get; set; } }

    public class PlayerNodes { public ControllerNode LeftHand, RightHand, Head, Rig; }

    public class ControllerNode { public Transform Transform { get; set; } }
}
