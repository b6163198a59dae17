/*
 * Applies a full-screen bloom image effect. Each frame, OnRenderImage copies the serialized
 * settings into material properties and blits the source to the destination through a material
 * that is created on first use. OnEnable looks the shader up by name, replacing any Inspector
 * reference. Start disables the component when image effects or that shader are unsupported.
 * OnDisable destroys the material, and the Material getter recreates it on next access.
 * ExecuteInEditMode makes this also run in the editor.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.PostProcess
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Post Process/Bloom Simple")]
    public class PostProcessBloom : MonoBehaviour
    {
        [SerializeField, Range(0.01f, 20f), Tooltip("The power of the bloom effect")] private float _power = .5f;
        [SerializeField, Range(0f, 1f), Tooltip("The strength of the bloom effect")] private float _strength = 1f;
        [SerializeField, Tooltip("The offset of the bloom effect")] private Vector2 _offset = Vector2.zero;
        [SerializeField, Range(0f, 10f), Tooltip("Amount of vignette to apply to the offset bloom")] private float _offsetVignette;
        [SerializeField, Range(0f, 1f), Tooltip("The brightness cutoff of bloom (values darker than this value will not receive bloom)")] private float _cutoff;
        [SerializeField, Tooltip("The shader used to apply the effect")] private Shader _shader;
        private Material _material;

        private const string SHADER_POWER_PROPERTY_NAME = "_Power";
        private const string SHADER_STRENGTH_PROPERTY_NAME = "_Strength";
        private const string SHADER_OFFSET_PROPERTY_NAME = "_Offset";
        private const string SHADER_VIGNETTE_PROPERTY_NAME = "_Vignette";
        private const string SHADER_CUTOFF_PROPERTY_NAME = "_Cutoff";
        /// <summary>
        /// Shader.Find returns null when no shader has this name, and the null shader then makes
        /// Start disable the component.
        /// </summary>
        protected internal const string POST_PROCESS_BLOOM_SHADER_PATH = "Hidden/Post Process/Bloom Simple";


        protected Material Material
        {
            get
            {
                if (_material == null)
                {
                    // HideAndDontSave keeps the material out of the hierarchy and out of saved
                    // scenes, so it is never cleaned up automatically; OnDisable destroys it by
                    // hand.
                    _material = new Material(_shader);
                    _material.hideFlags = HideFlags.HideAndDontSave;
                }

                return _material;
            }
        }

        protected void Start()
        {
            TryDisablePostProcess();
        }

        private void TryDisablePostProcess()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
            else if (!_shader || !_shader.isSupported)
            {
                enabled = false;
            }
        }

        protected void OnDisable()
        {
            if (_material)
                DestroyImmediate(_material);
        }

        private void SetShaderProperties()
        {
            Material.SetFloat(SHADER_POWER_PROPERTY_NAME, _power);
            Material.SetFloat(SHADER_STRENGTH_PROPERTY_NAME, _strength);
            Material.SetFloat(SHADER_VIGNETTE_PROPERTY_NAME, _offsetVignette);
            Material.SetFloat(SHADER_CUTOFF_PROPERTY_NAME, _cutoff);
            Material.SetVector(SHADER_OFFSET_PROPERTY_NAME, _offset);
        }
        private void OnEnable()
        {
            // OnEnable runs before Start, so the support check in TryDisablePostProcess tests the
            // shader found here.
            _shader = Shader.Find(POST_PROCESS_BLOOM_SHADER_PATH);
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Properties are pushed every frame, so Inspector changes show immediately, including
            // in edit mode.
            SetShaderProperties();
            Graphics.Blit(source, destination, Material);
        }
    }
}
