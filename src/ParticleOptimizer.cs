/*
 * On start, divides the particle system's maximum count and emission rate by ten on low-memory
 * devices, so 500 particles become 50.
 */
using UnityEngine;

public class ParticleOptimizer : MonoBehaviour {
	ParticleSystem ps;
	float lowRatio = 10f;
	// Use this for initialization
	void Start () {
		ps = GetComponent<ParticleSystem>();
		
		if(NBuildVersion.BuildVersion.Instance.isLowMemoryDevice || GameDataManager.Instance().isLowMemoryDevice)
		{
			ps.maxParticles = Mathf.RoundToInt(ps.maxParticles / lowRatio);
			ps.emissionRate = ps.emissionRate / lowRatio;
		}
	}
}
