/*
 * Debug panel that scrubs a particle effect with a slider. Every OnGUI call resets the system, its
 * children and its grandchildren, then simulates them again up to the slider's time in seconds.
 */
using UnityEngine;

public class ParticlesTest : MonoBehaviour {
	public ParticleSystem ps;
	public float sliderValue;
	
	void Start () {
	
	}
	
	void OnGUI()
	{
		if(GUILayout.Button("Get particles")) {
			
			// Copies the live particles, raises each one by one unit and writes them back.
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
			int numParticles = ps.GetParticles(particles);
			Debug.Log(numParticles);
			
			for(int i = 0; i < particles.Length; ++i) {
				particles[i].position += new Vector3(0, 1, 0);
			}
			
			ps.SetParticles(particles, particles.Length);
		}
		
		if(GUILayout.Button("Stop")) {
			ps.time = 0;
			ps.Stop();
		}
		
		if(GUILayout.Button("Play"))
			ps.Play();

		sliderValue = GUILayout.HorizontalSlider(sliderValue, 0.0f, 50.0f);
		
		// A fixed seed, plus Clear before Simulate, makes each pass replay the same particles, so
		// the same slider value shows the same frame.
		ps.randomSeed = 1;
		ps.enableEmission = true;
		ps.Stop();
		ps.Clear();
		
		ps.Simulate(sliderValue, true);
		
		foreach (Transform child in ps.gameObject.transform)
		{
			ParticleSystem childspt = child.gameObject.GetComponent<ParticleSystem>();
			
			childspt.randomSeed = 1;
			childspt.enableEmission = true;
			childspt.Stop();
			childspt.Clear();
			
			childspt.Simulate(sliderValue, true);
			
			foreach(Transform childChild in child.gameObject.transform) {
				ParticleSystem childChildpt = childChild.gameObject.GetComponent<ParticleSystem>();
				
				childChildpt.randomSeed = 1;
				childChildpt.enableEmission = true;
				childChildpt.Stop();
				childChildpt.Clear();
			
				childChildpt.Simulate(sliderValue, true);
			}
		}
	}
}
