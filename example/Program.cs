// Does Unity's part and no more: host PORT GUID KEY | connect ADDRESS PORT GUID KEY | anchors EDGE=TARGET:OFFSET...
using System;
using System.Reflection;
using System.Threading;
using SceneExplorer;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        // With "anchors" first, only the anchor demo runs; no window or network is made.
        if (args[0] == "anchors") { Anchors(args); return; }

        SceneExplorerWindow window = new SceneExplorerWindow();
        bool hosting = args[0] == "host";
        // For "host 8123 g k", next is 1: the port is args[1], the GUID args[2] and the key
        // args[3]. For "connect ADDRESS 8123 g k", everything shifts one place to the right.
        int next = hosting ? 1 : 2;
        if (!hosting) { window.m_endPoint.Address = args[1]; }
        window.m_endPoint.Port = int.Parse(args[next]);
        window.m_connectionGUID = args[next + 1];
        window.EvaluationKey = args[next + 2];
        if (!(hosting ? window.Host() : window.Connect())) { return; }

        // Update is private, so it is found by reflection and called every 10 ms, as the editor
        // would call it each frame.
        MethodInfo update = typeof(SceneExplorerWindow).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
        // The loop runs until the console gives a line or its input ends; then Disconnect closes
        // the host or connection.
        Thread reader = new Thread(() => Console.ReadLine());
        reader.Start();
        while (reader.IsAlive)
        {
            update.Invoke(window, null);
            Thread.Sleep(10);
        }
        window.Disconnect();
    }

    static void Anchors(string[] args)
    {
        GameObject widgetObject = new GameObject("Widget");
        UIWidget widget = widgetObject.AddComponent<UIWidget>();
        SetupAnchors setup = widgetObject.AddComponent<SetupAnchors>();
        for (int i = 1; i < args.Length; i++)
        {
            // "left=Panel:12" splits into left, Panel and 12. The edge must be left, right, top or
            // bottom, since Anchor reads the field named edge + "Anchor".
            string[] edge = args[i].Split('=', ':');
            UIWidget.AnchorPoint anchor = Anchor(widget, edge[0]);
            anchor.target = new GameObject(edge[1]).transform;
            anchor.absolute = int.Parse(edge[2]);
        }
        setup.RecordAnchors();

        // The targets are recreated under the same names, as when a scene reloads them
        for (int i = 1; i < args.Length; i++)
        {
            string name = args[i].Split('=', ':')[1];
            // Destroy removes the object from Find at once, so the new object is the only one
            // under that name.
            UnityEngine.Object.Destroy(GameObject.Find(name));
            new GameObject(name);
        }
        // One pass of SetupAnchors.Update, reached by reflection, rebinds the recorded edges.
        typeof(SetupAnchors).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(setup, null);

        foreach (string edge in new[] { "left", "right", "top", "bottom" })
        {
            UIWidget.AnchorPoint anchor = Anchor(widget, edge);
            // A rebound target prints the instance id of the recreated object, not the one
            // recorded.
            if (anchor.target == null) { Console.WriteLine(string.Format("{0}: no target", edge)); }
            else { Console.WriteLine(string.Format("{0}: {1} (id {2}) offset {3}", edge, anchor.target.name, anchor.target.gameObject.GetInstanceID(), anchor.absolute)); }
        }
    }

    static UIWidget.AnchorPoint Anchor(UIWidget widget, string edge)
    {
        return (UIWidget.AnchorPoint)typeof(UIWidget).GetField(edge + "Anchor").GetValue(widget);
    }
}
