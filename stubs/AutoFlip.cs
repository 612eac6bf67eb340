// Stand-in for the page-flip book package's AutoFlip (not available here): written from its caller.
using UnityEngine;

public class AutoFlip : MonoBehaviour
{
    /// <summary>The page the book shows.</summary>
    public int currentPage;

    public void FlipLeftPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
        }
    }
}
