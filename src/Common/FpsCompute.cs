using UnityEngine;
using UnityEngine.UI;


public delegate void OnFPSChanged(int fps);

namespace Common
{
    public class FpsCompute : MonoBehaviour
    {

        //float for up date
        private float m_fAccumulated = 0.0f;
        //int  frames
        protected int m_iFrameCounts = 0;
        //up date freq
        protected float m_fUpdateInterval = 0.5f;
        //int cur fps
        protected int m_iCurFPS = 60;
        //float left update  time;
        protected float m_fTimeLeft;
        // call back when  fps change
        protected static OnFPSChanged s_FPSCallback = null;

        public bool showFps = false;

        //cache top
        private float m_LastUpdateMonory;
        //top update freq
        private float m_UpdateMonoryInterval = 1f;
        //lua memory size
        private int m_luaMemorySize = 0;
        //mono memory size
        private int m_monoMemorySize = 0;
        //total memory size
        private int m_totalMemorySize = 0;

        GUIStyle m_style;
        /// <summary>
        /// return fps
        /// </summary>
        public int CurFPS
        {
            get
            {
                return m_iCurFPS;
            }
        }

        /// <summary>
        /// add fps change callback
        /// </summary>
        public static void AddFpsChanged(OnFPSChanged callback)
        {
            // Only one callback is held: adding replaces it, and removing clears it whatever is
            // passed.
            s_FPSCallback = callback;
        }
        /// <summary>
        /// remove fps change callback
        /// </summary>
        public static void RemoveFpsChanged(OnFPSChanged callback)
        {
            s_FPSCallback = null;
        }

        void Awake()
        {
            // Until the first 0.5 s window closes, CurFPS reports 60.
            m_fTimeLeft = m_fUpdateInterval;
            m_style = new GUIStyle();
            m_style.fontSize = 40;
        }

        void Update()
        {
            m_fTimeLeft -= Time.deltaTime;
            // Adds this frame's rate scaled by timeScale; at deltaTime 0.02 and timeScale 1 that
            // is 50.
            m_fAccumulated += Time.timeScale / Time.deltaTime;
            ++m_iFrameCounts;

            //calc up date
            if (m_fTimeLeft <= 0.0)
            {
                // The cast applies before dividing, so this is integer division: 1500.7 over 30
                // frames gives 50. The result is then capped to 0..60.
                m_iCurFPS = (int)m_fAccumulated / m_iFrameCounts;
                if (m_iCurFPS > 60)
                    m_iCurFPS = 60;
                else if (m_iCurFPS < 0)
                    m_iCurFPS = 0;

                m_fTimeLeft = m_fUpdateInterval;
                m_fAccumulated = 0.0f;
                m_iFrameCounts = 0;

                if (s_FPSCallback != null)
                    s_FPSCallback(m_iCurFPS);

            }
        }


        void OnGUI()
        {
            if (showFps == false) return;

            // Thresholds follow targetFrameRate: at 60, values of 54 and up are green, 50 to 53
            // yellow, and lower ones red.
            if (m_iCurFPS >= Application.targetFrameRate - 6)
                m_style.normal.textColor = Color.green;
            else if (m_iCurFPS >= Application.targetFrameRate - 10)
                m_style.normal.textColor = Color.yellow;
            else
                m_style.normal.textColor = Color.red;
            GUI.Label(new Rect(0, 0, 200, 100), string.Format("fps:{0}", m_iCurFPS), m_style);
        }
    }
}
