/*
 * Multiplies a particle system's start size, speed and rotation, and its transform scale, by one
 * factor at Start, then stops the system.
 */
using UnityEngine;

public class PaticleSystemScaler : MonoBehaviour
{
	public float pScale = 1; //particle scale

	private void Start()
	{
		ScaleParticle(GetComponent<ParticleSystem>(), pScale); //default 1
	}

	/// <summary>
	/// Example: with scale 2, a startSize of 0.5 and startSpeed of 3 become 1 and 6. Calling it
	/// twice compounds the effect to four times the original.
	/// </summary>
	public static void ScaleParticle(ParticleSystem particle, float scale)
	{
		particle.startSize = particle.startSize * scale;
		particle.startSpeed = particle.startSpeed * scale;
		particle.startRotation = particle.startRotation * scale;
		particle.transform.localScale = particle.transform.localScale * scale;
		particle.Stop();
	}
}
