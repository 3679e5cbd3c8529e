/*
 * Turns spray particle emission on for a fixed window after a SweepAssist starts running. Awake
 * switches emission off. Update records the start time once per run and enables emission only
 * while the current time lies inside that window.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class Assist_SprayEffect : MonoBehaviour
{
    [SerializeField]
    private SweepAssist assist;

    [SerializeField]
    private float triggerDelay;

    [SerializeField]
    private UnityEngine.ParticleSystem[] sprayParticles;

    [SerializeField]
    private float sprayDuration = 1f;

	private float triggerTime = -1f;

	public void Awake ()
    {
        for (int i = 0; i < this.sprayParticles.Length; i++)
        {
            UnityEngine.ParticleSystem.EmissionModule emission = this.sprayParticles[i].emission;
            emission.enabled = false;
        }
    }

    public void Update()
    {
        if (this.assist.IsRunning)
        {
            if (this.triggerTime == -1f)
            {
                this.triggerTime = Time.time + this.triggerDelay;
            }
        }
        else if (this.triggerTime >= 0f)
        {
            this.triggerTime = -1f;
        }
        for (int i = 0; i < this.sprayParticles.Length; i++)
        {
            UnityEngine.ParticleSystem.EmissionModule emission = this.sprayParticles[i].emission;
            // With triggerDelay 0.5, a run starting at 10 and sprayDuration 1, emission is on from
            // 10.5 up to, but not including, 11.5.
            emission.enabled = (Time.time >= this.triggerTime && Time.time < this.triggerTime + this.sprayDuration);
        }
    }
}
