/*
 * Once at start, adds a command buffer to the camera on this object that processes a screen-sized
 * temporary texture through depthWriteMaterial and copies it to the camera target.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class WritingToDepthTest : MonoBehaviour {
    [SerializeField] private Material depthWriteMaterial;

    // Start is called before the first frame update
    public void Start() {
        int tempTargetID = Shader.PropertyToID("_DepthWriteTest");
        CommandBuffer commandBuffer = new CommandBuffer();
        commandBuffer.name = "Depth Test";
        // Screen-sized ARGB32 texture with no depth buffer (0 bits).
        commandBuffer.GetTemporaryRT(tempTargetID, Screen.width, Screen.height, 0, FilterMode.Trilinear, RenderTextureFormat.ARGB32);
        commandBuffer.Blit(tempTargetID, tempTargetID, depthWriteMaterial);
        commandBuffer.Blit(tempTargetID, BuiltinRenderTextureType.CameraTarget);
        commandBuffer.ReleaseTemporaryRT(tempTargetID);
        // Attached at BeforeDepthTexture, so it runs at that point in each render of this camera.
        GetComponent<Camera>().AddCommandBuffer(CameraEvent.BeforeDepthTexture, commandBuffer);
    }
}
