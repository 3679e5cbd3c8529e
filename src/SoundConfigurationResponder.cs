/*
 * Presents effects as on while their user volume is above Mathf.Epsilon. On click it switches
 * between 0 and full volume within one save scope.
 */
using UnityEngine;

public class SoundConfigurationResponder : ConfigurationResponder
{
        public override bool CurrentState
        {
                get
                {
                        return SoundPlayer.EffectsUserVolume > Mathf.Epsilon;
                }
        }

        public override void OnClicked()
        {
                using (var save = Persistence.BeginSave())
                {
                        // Any level above the epsilon counts as on, so a click from e.g. 0.3 goes
                        // to 0, not 1.
                        if (SoundPlayer.EffectsUserVolume > Mathf.Epsilon)
                        {
                                SoundPlayer.ChangeEffectsUserVolume(0f, save);
                        }
                        else
                        {
                                SoundPlayer.ChangeEffectsUserVolume(1f, save);
                        }
                }
        }

}
