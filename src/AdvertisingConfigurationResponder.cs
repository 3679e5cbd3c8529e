/// <summary>
/// Reports the player's ad setting as the toggle state and, when clicked, flips it through
/// ToggleAds inside a single Persistence save scope.
/// </summary>
public class AdvertisingConfigurationResponder : ConfigurationResponder
{
        public override bool CurrentState { get { return Player.Shared.AdsEnabled; } }

        public override void OnClicked()
        {
                using (var save = Persistence.BeginSave())
                {
                        Player.Shared.ToggleAds(!Player.Shared.AdsEnabled, save);
                }
        }
}
