using UnityEngine;

public class ParticleAttract : MonoBehaviour
{

	public float attraction;

	public GameObject magnet;

	private ParticleSystem m_System;
	private ParticleSystem.Particle[] m_Particles;
	
	public bool worldSpaceParticles;
	public float maxSpeed = 150;
	public float delayCount = 1.5f;

	void OnEnable()
	{
		print (delayCount);		
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		InitializeIfNeeded();
		
		if(magnet != null)
		{
			if(delayCount > 0)
			{
				delayCount -= Time.deltaTime;
			}
			else
			{
				delayCount = 0;

		if (m_Particles.Length < 1)
		{
			return;
		}
		
		// GetParticles is allocation free because we reuse the m_Particles buffer between updates
		int numParticlesAlive = m_System.GetParticles(m_Particles);

		// Change only the particles that are alive
		Vector3 magnetTransform = magnet.transform.position;
		if(!worldSpaceParticles)
		{
			magnetTransform = magnet.transform.position - transform.position;		
		}
		attraction = Mathf.Clamp(attraction + attraction * 0.2f * 1, 0, maxSpeed);
		for (int i = 0; i < numParticlesAlive; i++)
		{
			m_Particles[i].position = Vector3.MoveTowards(m_Particles[i].position, magnetTransform, attraction * Time.deltaTime);
		}

		// Apply the particle changes to the particle system
		m_System.SetParticles(m_Particles, numParticlesAlive);
			}
		}
		else
		{
			Debug.Log("No Magnet O.o"+this.gameObject);
		}
	}
	void InitializeIfNeeded()
	{
		if (m_System == null)
		{
			m_System = GetComponent<ParticleSystem>();
		}
		
		if (m_Particles == null || m_Particles.Length < m_System.main.maxParticles)
		{
			m_Particles = new ParticleSystem.Particle[m_System.main.maxParticles];
		}
	}


}
