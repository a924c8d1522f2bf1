/*
 * Scales every particle system under this object by how far the screen's aspect ratio departs from
 * a standard ratio. Awake records each particle transform and its starting scale, inactive ones
 * included. Start then multiplies each starting scale once by the ratio of the two aspects.
 */
using System.Collections.Generic;
using UnityEngine;

//认为1024*768分辨率做的特效，2048*1024的图集
//手机分辨率变为另一个值，对应缩放变化

public class UIParticleScale : MonoBehaviour
{
#region 变量类
	class ScaleData
	{
		public Transform transform;
		public Vector3 beginScale = Vector3.one;
	}
#endregion

	List<ScaleData> scaleDatas;

	void Awake()
	{
		scaleDatas = new List<ScaleData>();
		ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem particle in particles)
		{
			scaleDatas.Add(new ScaleData
			               {
								transform = particle.transform,
								beginScale = particle.transform.localScale
						   });
		}
	}

	void Start()
	{
		float wdith = GameConst.STANDARD_WIDTH;
		float height = GameConst.STANDARD_HEIGHT;
		float standardScale = wdith / height;
		float curScale = (float)Screen.width / (float)Screen.height;
		foreach(ScaleData s in scaleDatas)
		{
			if(s.transform != null)
			{
				// Example: a standard ratio of 4:3 on a 16:9 screen gives 1.78 / 1.33, about 1.33
				// times the starting scale.
				float scale = curScale / standardScale;
				s.transform.localScale = s.beginScale * scale;
			}
		}
	}
}
