/*
 * Flashes a rim colour on an object's model materials and can fade it out. Start writes the colour
 * and intensity into every material that the owner's ModelMatComp lists. While the effect runs,
 * Update lowers the rim power linearly and calls Stop once the duration has passed, and Stop
 * writes black and zero back. When the materials are set up again, the CS_MODEL_MAT_SET_UP event
 * re-applies the stored values so a running effect is kept.
 */
using UnityBase.Event;
using SceneBase.Components;
using SceneBase.SceneObjects;
using UnityEngine;

namespace Game.Comp
{
	public class DamageFilterComp : FrameComponent
	{
		private SceneObject _so;
        private ModelMatComp _mmc;
		private bool _start = false;
		private float _startTime;
		private float _duringTime;
		private float _passTime;
		private Color _color;
		private float _power;
		private float _intensity;
		private bool _isCross;

		public DamageFilterComp():base()
		{
			compName = "DamageFilterComp";
		}

        public override void Added()
        {
            base.Added();
            _so = (SceneObject)m_Owner;
            _so.evtCtrl.On(EvtEnum.CS_MODEL_MAT_SET_UP, OnMatRefresh);
            // The material source is fetched here, or added if missing, and every material write
            // below goes through it.
            _mmc = owner.GetAddComponent<ModelMatComp>("ModelMatComp");
        }

        private void OnMatRefresh(object value, object attachParam)
        {
            // Only a running effect is re-applied. This writes the starting intensity, and a
            // fading effect returns to its faded value on the next Update.
            if (this._start)
            {
                this.SetBaseProperty(_color, _power, _intensity);
            }
        }

        public override void Update()
		{
			if (!_start)
			{
				return;
			}

			_passTime = Time.time - _startTime;
			// The end is checked before the fade, so the last step writes black through Stop
			// instead of a small leftover intensity.
			if (_passTime > _duringTime)
			{
				Stop();
				return;
			}
			
			//计算插值
            if (_isCross)
            {
				// The fade is linear. With intensity 2 and a duration of 0.5 s, at 0.25 s passed
				// this writes 2 × (1 − 0.5) = 1.
				SetIntensity(_intensity * (1 - _passTime / _duringTime));
			}
			
		}
		
		public void Start(float duringTime, Color color, float power, float intensity, bool isCross)
		{
			_passTime = 0;
			_startTime = Time.time;
			_duringTime = duringTime;
			
			_color = color; 
			_power = power; 
			_intensity = intensity;
			_isCross = isCross;

            SetBaseProperty(_color, _power, _intensity);
            _start = true;
		}
		
		protected virtual void SetBaseProperty(Color color, float power, float intensity)
		{
            // originMats maps each key to a list of materials, and null entries in those lists are
            // skipped.
            foreach (var skin in _mmc.originMats)
            {
                foreach (var mat in skin.Value)
                {
                    if (mat != null)
                    {
                        mat.SetColor("_RimColor", color);
                        mat.SetFloat("_RimPower", intensity);
                    }
                }
            }
        }
		
		protected virtual void SetIntensity(float intensity)
		{
            foreach (var skin in _mmc.originMats)
            {
                foreach (var mat in skin.Value)
                {
                    if (mat != null)
                    {
                        mat.SetFloat("_RimPower", intensity);
                    }
                }
            }
        }
		
		public void Stop()
		{
			
			// Stopping an effect that is not running does nothing, so the materials are not
			// rewritten.
			if (!_start) return;
			_start = false;
			_color = Color.black;
			_power = 0;
			_intensity = 0;
			_isCross = false;
			SetBaseProperty(Color.black, 0, 0);
		}

        public override void Removed()
        {
            _so.evtCtrl.Off(EvtEnum.CS_MODEL_MAT_SET_UP, OnMatRefresh);
            _so = null;
            _mmc = null;
            base.Removed();
        }


        public override void ResetData()
        {
            _so = null;
            _mmc = null;
            _start = false;
            _startTime = 0;
            _duringTime = 0;
            _passTime = 0;
            _color = Color.black;
            _power = 0;
            _intensity = 0;
            _isCross = false;

            base.ResetData();
        }

        public override void GiveUp()
        {
            _mmc = null;
            _so = null;
            base.GiveUp();
        }
    }
}
