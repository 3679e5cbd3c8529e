using UnityEngine;

/// <summary>
/// Responds to when the player selects an option.
/// </summary>
public abstract class ConfigurationResponder : MonoBehaviour
{
        /// <summary>
        /// True means the option shows as on.
        /// </summary>
        public abstract bool CurrentState { get; }
        public abstract void OnClicked();
}
