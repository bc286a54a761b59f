using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public bool IsCameraUnderwater;
    public Material material;
    public Material materialNotUnderwater;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // This only drives the underwater shader's time, when there is an underwater material.
        if (IsCameraUnderwater && material != null) material.SetFloat("_TimeFloat", Time.time);
    }

    /// <summary>
    /// Without a material for the current state, the frame is copied through unchanged so the
    /// camera still shows an image.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (IsCameraUnderwater)
        {
            if (material == null)
            {
                Graphics.Blit(source, destination);
                return;
            }
            Graphics.Blit(source, destination, material);
        }
        else
        {
            if (materialNotUnderwater == null)
            {
                Graphics.Blit(source, destination);
                return;
            }
            Graphics.Blit(source, destination, materialNotUnderwater);
        }
    }
}
