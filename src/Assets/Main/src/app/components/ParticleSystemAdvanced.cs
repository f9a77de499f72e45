/*
 * Gives a particle system's renderer a material built from a chosen texture, picking one of four
 * shader setups from the colorize and additive-blend flags. Each material is cached per texture in
 * a static dictionary, so every instance with the same texture and flags shares one material. The
 * material is assigned on enable and detached on disable. With auto-destroy on, the object deletes
 * itself once its particle system is no longer alive; the component also runs in edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Main.src.app.components
{
    [RequireComponent(typeof(ParticleSystem))]
    [ExecuteInEditMode]
    public class ParticleSystemAdvanced : MonoBehaviour
    {
        public bool _AutoDestroy = true;
        public bool _Colorize = true;
        public bool _BlendModeAdd = false;
        public Texture2D _Texture;

        private ParticleSystem m_ParticleSystem;

        /// <summary>
        /// Static and shared by every instance; nothing in this class removes entries, so cached
        /// materials last for the whole session.
        /// </summary>
        public static Dictionary<Texture2D, MaterialStorage> DICTONARY = new Dictionary<Texture2D, MaterialStorage>();

        //без этого будет вызван Update и создастся шейдер
        private System.Nullable<Color> m_Inicialized;

        private void OnEnable()
        {
            // Init must come first, because Update relies on the particle system reference it
            // stores.
            Init();
            Refresh();
        }

        public void Init()
        {
            if (!this.m_Inicialized.HasValue)
            {
                this.m_Inicialized = new System.Nullable<Color>(default(Color));
            }
            this.m_ParticleSystem = GetComponent<ParticleSystem>();
        }

        private void OnDisable()
        {
            Renderer renderer = GetComponent<Renderer>();
            // Only the renderer's reference is dropped; the shared material stays cached in
            // DICTONARY for the next enable.
            if (_Texture != null)
                renderer.sharedMaterial = null;
        }

        private void OnDestroy()
        {
            this.m_Inicialized = null;
        }

        private void Refresh()
        {
            // With no texture, the renderer's material is left untouched.
            if (_Texture != null)
            {
                if (!DICTONARY.ContainsKey(_Texture))
                    DICTONARY[_Texture] = new MaterialStorage();
                MaterialStorage materials = DICTONARY[_Texture];

                Material material;

                // Four cases: colorize with add uses ColorizeBasic with custom blend modes;
                // colorize alone uses ColorizeBasic with default blending; add alone uses
                // SpriteAdd; neither uses SpriteAlpha.
                if (_Colorize)
                {
                    if (_BlendModeAdd)
                    {
                        if (materials._ColorizeAdd == null)
                        {
                            material = new Material(Shader.Find("ts/fast/ColorizeBasic"));
                            material.SetTexture("_MainTex", _Texture);
                            // SrcAlpha as the source factor and One as the destination factor give
                            // additive blending through the shader's MySrcMode and MyDstMode
                            // properties.
                            material.SetInt("MySrcMode", (int) UnityEngine.Rendering.BlendMode.SrcAlpha);
                            material.SetInt("MyDstMode", (int) UnityEngine.Rendering.BlendMode.One);
                            materials._ColorizeAdd = material;
                        }
                        material = materials._ColorizeAdd;
                    }
                    else
                    {
                        if (materials._ColorizeNormal == null)
                        {
                            material = new Material(Shader.Find("ts/fast/ColorizeBasic"));
                            material.SetTexture("_MainTex", _Texture);
                            materials._ColorizeNormal = material;
                        }
                        material = materials._ColorizeNormal;
                    }
                }
                else
                {
                    if (_BlendModeAdd)
                    {
                        if (materials._Add == null)
                        {
                            material = new Material(Shader.Find("ts/fast/SpriteAdd"));
                            material.SetTexture("_MainTex", _Texture);
                            materials._Add = material;
                        }
                        material = materials._Add;
                    }
                    else
                    {
                        if (materials._Normal == null)
                        {
                            material = new Material(Shader.Find("ts/fast/SpriteAlpha"));
                            material.SetTexture("_MainTex", _Texture);
                            materials._Normal = material;
                        }
                        material = materials._Normal;
                    }
                }
                Renderer renderer = GetComponent<Renderer>();
                // Assigning sharedMaterial makes no per-renderer copy, so the cached material
                // really is shared.
                renderer.sharedMaterial = material;
            }
        }

        /// <summary>
        /// With _AutoDestroy set, the object is destroyed on the first frame the particle system
        /// reports it is not alive.
        /// </summary>
        public void Update()
        {
            if (Application.isPlaying && _AutoDestroy && !this.m_ParticleSystem.IsAlive())
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// One material slot per flag combination for a single texture; each slot stays null until
    /// Refresh first needs it.
    /// </summary>
    public class MaterialStorage
    {
        public Material _Normal;
        public Material _Add;
        public Material _ColorizeAdd;
        public Material _ColorizeNormal;
    }
}
