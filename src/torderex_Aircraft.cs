/*
 * When any 2D trigger enters this object, the page of an AutoFlip found in the scene flips left.
 */
using UnityEngine;

public class torderex_Aircraft : MonoBehaviour {
	void OnTriggerEnter2D( Collider2D collision ) {
		var autoFlip = FindObjectOfType< AutoFlip >();
		if ( autoFlip != null ) {
			autoFlip.FlipLeftPage();
		}
    }
}
