/*
 * Test input: left click casts markers onto the block under the mouse, and right click clears
 * them.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class BlocksCastDemo : MonoBehaviour
    {
        RaycastHit hit;
        Ray ray;
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    // The collider's name serves as the "WxH" type. Its local pose and parent
                    // place the markers in the same space as the clicked block.
                    BlocksCast.Cast(hit.collider.name, hit.collider.transform.localPosition, hit.collider.transform.localEulerAngles, hit.collider.transform.parent);
                }

            }
            else if (Input.GetMouseButtonDown(1))
            {
                BlocksCast.ResetState();
            }
        }
    }
}
