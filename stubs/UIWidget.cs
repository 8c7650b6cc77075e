// A plain stand-in for NGUI's UIWidget: it holds the four anchors; laying out is a renderer's work
// and is not done here.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();

    public void ResetAnchors() { }
    public void UpdateAnchors() { }
}
