/*
 * Sets camera position, axes, aspect ratio and field of view as global shader values before
 * rendering, then replaces the camera image with targetRenderTexture after it is processed by
 * material.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera)), ExecuteInEditMode]
public class RenderVolumetricMaterialFullscreen : MonoBehaviour {
    [SerializeField] private Material material;
    public RenderTexture targetRenderTexture;
    public float positionScale = 1f;

    private void OnPreRender() {
        Shader.SetGlobalVector("_CamPos", transform.position * positionScale);
        Shader.SetGlobalVector("_CamRight", transform.right);
        Shader.SetGlobalVector("_CamUp", transform.up);
        Shader.SetGlobalVector("_CamForward", transform.forward);
        Shader.SetGlobalFloat("_AspectRatio", (float) Screen.width / (float) Screen.height);
        // Passes 2·tan(fov/2) of Camera.main; 60 degrees gives about 1.155.
        Shader.SetGlobalFloat("_FieldOfView", Mathf.Tan((Camera.main.fieldOfView) * ((float) Math.PI / 180f)*0.5f)*2f);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        if (targetRenderTexture == null) {
            Graphics.Blit(source, destination);
            return;
        }
        
        // Runs the material in place on the target, then shows the target; the camera's own image
        // is dropped.
        Graphics.Blit(targetRenderTexture, targetRenderTexture, material);
        Graphics.Blit(targetRenderTexture, destination);
    }
}
