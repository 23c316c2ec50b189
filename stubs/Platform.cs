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
    /// <summary>Told by the platform when the game mode changes.</summary>
    public interface ISwitchModeSubscriber
    {
        void OnSwitchMode(GameMode newMode, GameMode oldMode);
    }

    /// <summary>Told by the platform when a hand grabs the object.</summary>
    public interface IGrabStartAware
    {
        void OnGrabStart(Consts.GrabingContext context);
    }

    /// <summary>Told by the platform when the hand lets go.</summary>
    public interface IGrabEndAware
    {
        void OnGrabEnd();
    }

    /// <summary>Marks an object that takes the player's input.</summary>
    public interface IVarwinInputAware
    {
    }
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

    public class PlayerController
    {
        public PlayerNodes Nodes { get; set; }
    }

    public class PlayerNodes
    {
        public ControllerNode LeftHand { get; set; }
        public ControllerNode RightHand { get; set; }
        public ControllerNode Head { get; set; }
        public ControllerNode Rig { get; set; }
    }

    public class ControllerNode
    {
        public Transform Transform { get; set; }
    }
}
