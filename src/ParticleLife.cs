/*
 * Destroys its own game object after the serialized lifespan, in seconds.
 */
using UnityEngine;

public class ParticleLife : MonoBehaviour {

	[SerializeField] private float Lifespan;

	#region Unity Methods

	private void Awake() {
		Destroy(this.gameObject, Lifespan);
	}

	#endregion

}
