/*
 * Checks SetupAnchors. RecordAnchors fills it from the UIWidget on its own object, and its Update,
 * called by reflection as one frame, rebinds edges to objects found by their recorded names. The
 * first test records two set edges plus a preset top edge, then recreates the left and bottom
 * targets. A found target gets its recorded offset back, while an edge whose name is not found
 * keeps its current target and offset. The second test shows that without a widget, RecordAnchors
 * logs an error and records nothing.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class SetupAnchorsTests
{
    static void Frame(SetupAnchors setup)
    {
        typeof(SetupAnchors).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(setup, null);
    }

    [Fact]
    public void RecordsAnchoredEdgesThenRebindsThemToRecreatedTargets()
    {
        GameObject widgetObject = new GameObject("AnchorsWidget");
        UIWidget widget = widgetObject.AddComponent<UIWidget>();
        SetupAnchors setup = widgetObject.AddComponent<SetupAnchors>();
        widget.leftAnchor.target = new GameObject("AnchorsLeft").transform;
        widget.leftAnchor.absolute = 12;
        widget.bottomAnchor.target = new GameObject("AnchorsBottom").transform;
        widget.bottomAnchor.absolute = -3;
        // The top edge has no target yet, so this name and value set by hand survive
        // RecordAnchors, as checked below.
        setup.topAnchorTarget = "AnchorsGone";
        setup.topAnchorValue = 7;

        setup.RecordAnchors();

        Assert.Same(widget, setup.myWidget);
        Assert.Equal(("AnchorsLeft", 12), (setup.leftAnchorTarget, setup.leftAnchorValue));
        Assert.Equal(("AnchorsBottom", -3), (setup.bottomAnchorTarget, setup.bottomAnchorValue));
        Assert.Equal(("AnchorsGone", 7), (setup.topAnchorTarget, setup.topAnchorValue));
        // The right edge had no target, so nothing is recorded for it.
        Assert.Null(setup.rightAnchorTarget);

        Object.Destroy(GameObject.Find("AnchorsLeft"));
        Object.Destroy(GameObject.Find("AnchorsBottom"));
        GameObject left = new GameObject("AnchorsLeft");
        GameObject bottom = new GameObject("AnchorsBottom");
        // Zeroing the offset proves that the 12 seen after the frame comes from the record.
        widget.leftAnchor.absolute = 0;
        // No object named "AnchorsGone" exists, so the top edge should keep this new target and
        // offset 4.
        Transform top = new GameObject("AnchorsTop").transform;
        widget.topAnchor.target = top;
        widget.topAnchor.absolute = 4;

        Frame(setup);

        Assert.Same(left.transform, widget.leftAnchor.target);
        Assert.Equal(12, widget.leftAnchor.absolute);
        Assert.Same(bottom.transform, widget.bottomAnchor.target);
        Assert.Equal(-3, widget.bottomAnchor.absolute);
        Assert.Same(top, widget.topAnchor.target);
        Assert.Equal(4, widget.topAnchor.absolute);
        Assert.Null(widget.rightAnchor.target);
    }

    [Fact]
    public void WithoutAWidgetNothingIsRecorded()
    {
        SetupAnchors setup = new GameObject("AnchorsNoWidget").AddComponent<SetupAnchors>();
        using (Log log = new Log())
        {
            setup.RecordAnchors();
            Assert.Contains("Error. You need a widget on this object.", log.Text);
            Assert.DoesNotContain("Anchors have been recorded.", log.Text);
        }
        Assert.Null(setup.myWidget);
    }
}
