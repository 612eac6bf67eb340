using UnityEngine;

public class torderex_Aircraft : MonoBehaviour {
	void OnTriggerEnter2D( Collider2D collision ) {
		var policeCar = FindObjectOfType< AutoFlip >();
		// Only the first AutoFlip found is flipped; with none in the scene, nothing happens.
		if ( policeCar != null ) {
			policeCar.FlipLeftPage();
		}
    }
}
