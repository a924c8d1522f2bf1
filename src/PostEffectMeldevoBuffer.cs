/*
 * Draws chosen mesh renderers into an off-screen mask through a command buffer, then in
 * OnRenderImage turns the mask into an outline glow or a grey overlay, or greys the whole screen.
 * SetOutline and SetOutlines pick the targets and effect type and rerun OnEnable, which records a
 * fresh command buffer. Each frame, OnRenderImage executes that buffer and blends the result with
 * the camera image using the base class material's passes 0 to 4. OnDisable frees the mask, the
 * outline material and the buffer, and the next OnEnable recreates them.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class PostEffectMeldevoBuffer : PostEffectBase
{
    RenderTexture renderTexture;
    CommandBuffer commandBuffer;

    Material outlineMaterial;
    Material selectMaterial;
    
    
    public float samplerScale=1;
    /// <summary>
    /// Right shift applied to the screen and source sizes for the mask and blur textures; 1 halves
    /// each side (1080x1920 becomes 540x960), and 0 keeps full size.
    /// </summary>
    public int downSample=1;
    /// <summary>
    /// Extra vertical-plus-horizontal blur pairs after the first pair; 0 still runs one pair.
    /// </summary>
    public int iteration = 1;
    public Color outLineColor=new Color(1,1,0);
    public Color selectColor=new Color(118f/255,233f/255,0);
    [Range(0,10)]
    public float outLineStrength = 3;
    [Range(0, 5)] public float grayFactor = 1;

    public Shader outlineShader;
    public GameObject targetObject;
    /// <summary>
    /// SetOutline and SetOutlines cast their int type argument to this enum, so callers pass 0, 1
    /// or 2 for these members.
    /// </summary>
    public enum PostEffectType
    {
        ScrrenGray = 0,
        OutLine = 1,
        Grey = 2,
    }

    

    public PostEffectType effectType = PostEffectType.OutLine;
    /// <summary>
    /// Switches to a single target whose child MeshRenderers are all drawn. It clears the array
    /// target and the select index, so OnEnable takes its child-renderer branch, and rebuilds the
    /// command buffer at once.
    /// </summary>
    public void SetOutline(GameObject obj, int type = (int) PostEffectType.OutLine)
    {
        if (renderObjects != null)
        {
            renderObjects = null;
        }
        selectIndex = -1;
        targetObject = obj;
        effectType = (PostEffectType) type;
        OnEnable();
    }

    
    
    /// <summary>
    /// In outline mode, renderers at this index and after are drawn with selectMaterial in
    /// selectColor, and earlier ones use outlineMaterial; -1 turns the split off. With 5 objects
    /// and index 3, objects 3 and 4 get the select colour.
    /// </summary>
    private int selectIndex=-1;

    private GameObject[] renderObjects;
    /// <summary>
    /// Draws exactly the given objects, one MeshRenderer each, taken from the object itself and not
    /// its children.
    /// </summary>
    public void SetOutlines(GameObject[] objs,int selectIndex=-1, int type = (int) PostEffectType.OutLine)
    {
        if (targetObject!=null)
        {
            targetObject = null;
        }
        this.selectIndex = selectIndex;
            
        renderObjects = objs;
        effectType = (PostEffectType) type;
        OnEnable();
    }
    /// <summary>
    /// Builds materials on demand and records one draw per renderer into a new command buffer,
    /// which OnRenderImage executes later.
    /// </summary>
    void OnEnable()
    {
        // Created before the early returns because the screen grey path needs it even with no
        // target. Without a grey shader (only outlines used) there is none.
        if (grayMaterial == null && grayShader != null)
        {
            grayMaterial = new Material(grayShader);
        }
        if (targetObject == null && renderObjects == null)
            return;

        if (outlineShader == null)
            return;
        if (outlineMaterial == null)
            outlineMaterial = new Material(outlineShader);

        // Shares outlineShader but gets its own colour in OnRenderImage; it is created only when a
        // split is requested in outline mode, and later calls reuse it.
        if (selectMaterial == null && selectIndex>=0 && effectType==PostEffectType.OutLine)
        {
            selectMaterial = new Material(outlineShader);
        }

        MeshRenderer[] renderers = null;
        if (renderObjects != null)
        {
            renderers = new MeshRenderer[renderObjects.Length];
            for (int i = 0; i < renderObjects.Length; i++)
            {
                renderers[i] = renderObjects[i].GetComponent<MeshRenderer>();
            }
        }
        else
        {
            renderers = targetObject.GetComponentsInChildren<MeshRenderer>();
        }
        
        // The mask is allocated once and kept until OnDisable, so a later change to downSample or
        // to the screen size does not resize it.
        if (renderTexture == null)
            renderTexture = RenderTexture.GetTemporary(Screen.width >> downSample, Screen.height >> downSample, 0);

        // Each call replaces the previous buffer, so the recorded draws always match the latest
        // targets instead of piling up.
        if (commandBuffer != null)
            commandBuffer.Release();
        commandBuffer = new CommandBuffer();

        //指定和clear RenderTexture
        //这里clear的是全部颜色的缓冲,因为我们后面需要获取一个R通道的mask图
        commandBuffer.SetRenderTarget(renderTexture);
        commandBuffer.ClearRenderTarget(true,true,Color.black);

        for (int i = 0; i < renderers.Length; i++)
        {
            MeshRenderer render = renderers[i];

            
            //描边 渲染outlineColorBuffer
            if (effectType == PostEffectType.OutLine)
            {
                if (i >= selectIndex && selectIndex>=0)
                {
                    commandBuffer.DrawRenderer(render, selectMaterial); 
                }
                else
                {
                    commandBuffer.DrawRenderer(render, outlineMaterial); 
                }
            }
            //灰化 渲染grey
            else if(effectType==PostEffectType.Grey)
            {
                // Each renderer is drawn with its own material, first submesh and first pass, so
                // the mask holds the objects as they normally look.
                commandBuffer.DrawRenderer(render, render.material, 0, 0);
            }
            //屏幕灰化
            else if (effectType==PostEffectType.ScrrenGray)
            {
                // These draws fill the mask, but OnRenderImage's screen-grey path reads only
                // source, so the mask goes unused there.
                commandBuffer.DrawRenderer(render, grayMaterial);
            }
            
        }
    }

    void OnDisable()
    {
        if (renderTexture)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null; 
        }

        if (outlineMaterial)
        {
            DestroyImmediate(outlineMaterial);
            outlineMaterial = null;
        }

        if (commandBuffer != null)
        {
            commandBuffer.Release();
            commandBuffer = null;
        }
    }

    /// <summary>
    /// When set, Update retargets the effect each frame to the collider under the mouse through
    /// Camera.main and keeps the current effect type.
    /// </summary>
    public bool isTest=false;
    private void Update()
    {
        if (isTest)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                SetOutline(hit.collider.gameObject,(int)effectType);
            }
        }
    }

    
    private Material grayMaterial;
    public Shader grayShader;
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Screen grey needs only grayMaterial, so it runs in the else branch, with or without a target.
        if (effectType != PostEffectType.ScrrenGray && (targetObject != null || renderObjects!=null) && _Material && renderTexture && outlineMaterial && commandBuffer != null)
        {
            if (effectType == PostEffectType.OutLine)
            {
                outlineMaterial.SetColor("_OutlineCol", outLineColor);
                if (selectIndex >= 0 && effectType == PostEffectType.OutLine)
                {
                    selectMaterial.SetColor("_OutlineCol", selectColor);
                }

                // Draws the targets into the mask now, before the blur passes read it.
                Graphics.ExecuteCommandBuffer(commandBuffer);

                // Two ping-pong textures at the downsampled source size; a 1080x1920 source with
                // downSample 1 gives 540x960.
                RenderTexture renderTexture2 =
                    RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);
                RenderTexture renderTexture3 =
                    RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);

                // The first pair blurs vertically into renderTexture2, then horizontally into
                // renderTexture3. Each loop round repeats that, so the result always ends in
                // renderTexture3.
                _Material.SetVector("_offsets", new Vector4(0, samplerScale, 0, 0));
                Graphics.Blit(renderTexture, renderTexture2, _Material, 0);

                _Material.SetVector("_offsets", new Vector4(samplerScale, 0, 0, 0));
                Graphics.Blit(renderTexture2, renderTexture3, _Material, 0);

                for (int i = 0; i < iteration; i++)
                {
                    _Material.SetVector("_offsets", new Vector4(0, samplerScale, 0, 0));
                    Graphics.Blit(renderTexture3, renderTexture2, _Material, 0);

                    _Material.SetVector("_offsets", new Vector4(samplerScale, 0, 0, 0));
                    Graphics.Blit(renderTexture2, renderTexture3, _Material, 0);
                }

                // Pass 1 reads the mask with its blurred copy as _BlurTex and writes to
                // renderTexture2; pass 2 then applies that over the camera image, scaled by
                // outLineStrength.
                _Material.SetTexture("_BlurTex", renderTexture3);
                Graphics.Blit(renderTexture, renderTexture2, _Material, 1);

                _Material.SetTexture("_BlurTex", renderTexture2);
                _Material.SetFloat("_OutlineStrength", outLineStrength);
                Graphics.Blit(source, destination, _Material, 2);

                // These temporaries are returned every frame, so only the mask lasts between
                // frames.
                RenderTexture.ReleaseTemporary(renderTexture2);
                RenderTexture.ReleaseTemporary(renderTexture3);
            }
            else if (effectType == PostEffectType.Grey)
            {
                Graphics.ExecuteCommandBuffer(commandBuffer);
                Graphics.Blit(renderTexture, destination);
                
                // Full-size temporary for pass 3, which reads the mask as its main texture and the
                // camera image as _BlurTex.
                RenderTexture renderTexture4 = RenderTexture.GetTemporary(source.width,source.height,0);
                
                //BUFF添加
                _Material.SetTexture("_BlurTex",source);
                Graphics.Blit(renderTexture,renderTexture4,_Material,3);
                
                Graphics.Blit(renderTexture4,destination);
                
                //灰度强度控制
                _Material.SetTexture("_BlurTex", renderTexture);
                // Pass 4 reads the pass 3 result with the mask as _BlurTex, scaled by grayFactor
                // in the range 0 to 5.
                _Material.SetFloat("_GrayFactor",grayFactor);
                Graphics.Blit(renderTexture4, destination, _Material, 4);
                
                RenderTexture.ReleaseTemporary(renderTexture4);
            }
        }
        else
        {
            // Reached in screen-grey mode whether or not there are targets. In the other modes it
            // is reached when a target, material, mask or buffer is missing, such as after
            // OnDisable, and then the image is copied unchanged.
            if (effectType==PostEffectType.ScrrenGray)
            {
                //灰度强度控制
                grayMaterial.SetFloat("_GrayFactor",grayFactor);
                Graphics.Blit(source, destination, grayMaterial);
            }
            else 
            {
                Graphics.Blit(source, destination);
            }
        }
    }
}
