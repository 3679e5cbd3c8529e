/*
 * Presents music as on while it is not muted. On click it sets the music user volume to 1 if muted
 * or 0 otherwise, within one save scope.
 */
using UnityEngine;

public class MusicConfigurationResponder : ConfigurationResponder
{
        public override bool CurrentState
        {
                get
                {
                        return !SoundPlayer.IsMusicMuted;
                }
        }

        public override void OnClicked()
        {
                using (var save = Persistence.BeginSave())
                {
                        if (SoundPlayer.IsMusicMuted)
                        {
                                // Unmuting always restores full volume rather than any earlier
                                // level.
                                SoundPlayer.ChangeMusicUserVolume(1f, save);
                        }
                        else
                        {
                                SoundPlayer.ChangeMusicUserVolume(0f, save);
                        }
                }
        }

}
