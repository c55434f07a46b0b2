using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kernels of HeatManager's compute shader (DrawCircleShader) over the heat map, one texel per
/// world unit: Initialize sets it back to the global temperature, then DrawCirclesPart and
/// VolcanoCircle stamp the heat sources' GaussianCircle strips on it.
/// </summary>
public static class DrawCircleKernels
{
    public static Dictionary<string, Action<ComputeShader.Kernel>> Kernels => new Dictionary<string, Action<ComputeShader.Kernel>>
    {
        { "Initialize", Initialize },
        { "DrawCirclesPart", kernel => DrawCircles(kernel.Texture("Texture"), kernel.Buffer<HeatManager.GaussianCircle>("circleBuffer")) },
        { "VolcanoCircle", kernel => DrawCircles(kernel.Texture("Texture"), kernel.Buffer<HeatManager.GaussianCircle>("volcanoBuffer")) }
    };

    /// <summary>
    /// Each strip of resetBuffer sets its rows, start to end included, to globalTemperature.
    /// </summary>
    private static void Initialize(ComputeShader.Kernel kernel)
    {
        RWTexture2D texture = kernel.Texture("Texture");
        float temperature = kernel.Float("globalTemperature");
        foreach (HeatManager.ResetTextureBuffer strip in kernel.Buffer<HeatManager.ResetTextureBuffer>("resetBuffer"))
        {
            for (int y = strip.start; y <= strip.end; y++)
            {
                texture.Row(y).Fill(temperature);
            }
        }
    }

    /// <summary>
    /// Each circle heats its columns istart to iend (included) within its range of its centre: its
    /// temperature falls off as a Gaussian of the distance, with a deviation of a third of the range
    /// (about 1% is left at the edge). A texel keeps the hotter of that and what it holds.
    /// </summary>
    private static void DrawCircles(RWTexture2D texture, HeatManager.GaussianCircle[] circles)
    {
        foreach (HeatManager.GaussianCircle circle in circles)
        {
            float sigma = circle.range / 3f;
            for (int x = Mathf.Max(circle.istart, circle.centerX - circle.range); x <= Mathf.Min(circle.iend, circle.centerX + circle.range); x++)
            {
                for (int y = circle.centerY - circle.range; y <= circle.centerY + circle.range; y++)
                {
                    int distance2 = (x - circle.centerX) * (x - circle.centerX) + (y - circle.centerY) * (y - circle.centerY);
                    float heat = circle.temperature * Mathf.Exp(-distance2 / (2 * sigma * sigma));
                    if (distance2 <= circle.range * circle.range && heat > texture[x, y])
                    {
                        texture[x, y] = heat;
                    }
                }
            }
        }
    }
}
