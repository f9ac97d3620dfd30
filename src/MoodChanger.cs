/*
 * Switches scene ambient colors, fog, the water material's two tint colors and one light's color
 * between two serialized palettes, boat and jaws. Start applies the boat palette and registers
 * this component in GameLogic.sceneRefs so other code can switch moods. The Odin Button attributes
 * let either mood be applied from the inspector.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;

public class MoodChanger : MonoBehaviour
{
    public Material water;
    public Light lightsource;
    public MoodSettings boat;
    public MoodSettings jaws;
    [Serializable]
    public class MoodSettings
    {
        public Color equatorColor;
        public Color groundColor;
        public Color skyColor;
        public Color shallowColorWaterTint;
        public Color deepSeaColorWaterTint;
        public Color lightColor;
        public Color fogColor;
        public float fogDensity;
    }

    void Start()
    {
        ChangeToBoatMood();
        GameLogic.sceneRefs.MoodLight = this;
    }

    /// <summary>
    /// Copies the current ambient, water and light colors into the boat palette; the boat fog color
    /// and density are left as they were.
    /// </summary>
    private void RecordBoatMood()
    {
        boat.groundColor = RenderSettings.ambientGroundColor;
        boat.equatorColor = RenderSettings.ambientEquatorColor;
        boat.skyColor = RenderSettings.ambientSkyColor;
        // water is a Material reference, so these colors are read from and written to that
        // material, and every renderer sharing it shows the change.
        boat.shallowColorWaterTint = water.GetColor("_ShallowColor");
        boat.deepSeaColorWaterTint = water.GetColor("_DeepSeaColor");
        boat.lightColor = lightsource.color;
    }

    [Button("Jaws Mood")]
    public void ChangeToJawsMood()
    {
        RenderSettings.ambientGroundColor = jaws.groundColor;
        RenderSettings.ambientEquatorColor = jaws.equatorColor;
        RenderSettings.ambientSkyColor  = jaws.skyColor;
        RenderSettings.fogDensity = jaws.fogDensity;
        RenderSettings.fogColor = jaws.fogColor;
        water.SetColor("_ShallowColor", jaws.shallowColorWaterTint);
        water.SetColor("_DeepSeaColor", jaws.deepSeaColorWaterTint);
        lightsource.color = jaws.lightColor;
}

    [Button("Boat Mood")]
    public void ChangeToBoatMood()
    {
        RenderSettings.ambientGroundColor = boat.groundColor;
        RenderSettings.ambientEquatorColor = boat.equatorColor;
        RenderSettings.ambientSkyColor = boat.skyColor;
        RenderSettings.fogDensity = boat.fogDensity;
        RenderSettings.fogColor = boat.fogColor;
        water.SetColor("_ShallowColor", boat.shallowColorWaterTint);
        water.SetColor("_DeepSeaColor", boat.deepSeaColorWaterTint);
        lightsource.color = boat.lightColor;
    }
}
