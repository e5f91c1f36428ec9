using TMPro;
using UnityEngine;
using static Parts;

// The "Calibration" scene: the calibrator with its video renderer (beat mark prefab), the intro and result text, the
// strike line and the latency graph (sample prefab).
public static class CalibrationScene
{
    public static void Register()
    {
        Engine.RegisterScene("Calibration", Build);
    }

    public static void Build()
    {
        GameObject scene = new GameObject("Calibration");
        scene.SetActive(false);
        GameObject root = Child(scene, "Calibrator", typeof(Calibrator), typeof(CalVideoRenderer));
        Set(root.GetComponent<CalVideoRenderer>(), "beatPrefab", Engine.Prefab("Beat Mark"));
        TextMeshProUGUI text = Child<TextMeshProUGUI>(scene, "Start Text");
        text.text = "Press any button to start, then hit along with each click.";
        LatencySpreadDisplay graph = Child<LatencySpreadDisplay>(scene, "Latency Graph");
        Set(graph, "samplePrefab", Engine.Prefab("Latency Sample"));
        Calibrator calibrator = root.GetComponent<Calibrator>();
        Set(calibrator, "startText", text);
        Set(calibrator, "strikeline", Child(scene, "Strikeline").transform);
        Set(calibrator, "latencyGraph", graph);
        scene.SetActive(true);
    }
}
