/*
 * Base for camera post effects. On first access, _Material builds one Material from the shader
 * field and reuses it afterwards. GenerateMaterial returns null for a missing or unsupported
 * shader, which leaves _Material null, so it is retried on the next access.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PostEffectBase : MonoBehaviour
{

    public Shader shader;
    private Material _material;


    //通过单例模式来创建材质对象
    public Material _Material
    {
        get
        {
            if (_material == null)
            {
                _material = GenerateMaterial(shader);
            }
            return _material;
        }
    }

    //通过传入指定shader生成材料对象
    protected Material GenerateMaterial(Shader shader)
    {
        if (shader == null)
        {
            return null;
        }

        if (shader.isSupported == false)
        {
            return null;
        }

        Material material = new Material(shader);
        material.hideFlags = HideFlags.DontSave;
        if (material)
        {
            return material;
        }

        return null;
    }

}
