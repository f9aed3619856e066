/*
 * Each frame, fills a per-pixel structured buffer with kernel 0 of a compute shader and hands that
 * same buffer to a visual effect graph. The buffer lives from OnEnable to OnDisable, and Update
 * logs an error and skips the frame while the buffer, shader or effect is missing.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace Code
{
    public class SimpleBufferRenderer : MonoBehaviour
    {
        /// <summary>
        /// Property IDs are looked up once for the type rather than on every Update.
        /// </summary>
        private static readonly int m_resultId = Shader.PropertyToID("Result");
        private static readonly int m_resolutionId = Shader.PropertyToID("Resolution");
        private GraphicsBuffer m_buffer;
        /// <summary>
        /// Read only when the buffer is allocated in OnEnable, so a later change needs a disable
        /// and re-enable.
        /// </summary>
        [SerializeField] private Vector2Int m_resolution = new Vector2Int(1920, 1080);
        [SerializeField] private ComputeShader m_computeShader;
        [SerializeField] private VisualEffect m_targetVfx;



        private void OnEnable()
        {
            // One element per pixel with a 12-byte stride: 1920 x 1080 gives 2,073,600 elements.
            m_buffer =  new GraphicsBuffer(GraphicsBuffer.Target.Structured,m_resolution.x * m_resolution.y,12);
        }

        private void OnDisable()
        {
            if (m_buffer != null)
            {
                m_buffer.Release();
                // Cleared so Update logs an error instead of using a released buffer.
                m_buffer = null;
            }
        }
        
        void Update()
        {
            if (m_buffer == null || m_computeShader== null || m_targetVfx == null)
            {
                Debug.LogError("Values not correctly set for SimpleBufferRenderer",gameObject);
                return;
            }
            
            m_computeShader.SetBuffer(0, m_resultId, m_buffer);
            m_computeShader.SetInts(m_resolutionId,m_resolution.x,m_resolution.y);

            // The graph reads the very buffer the kernel writes.
            m_targetVfx.SetGraphicsBuffer("SourceGraphicsBuffer",m_buffer);
            // Group counts use integer division: 1920 x 1080 dispatches 240 x 135 groups.
            m_computeShader.Dispatch(0,m_resolution.x / 8, m_resolution.y / 8, 1);
        }
    }
}
