/*
 * Animates two blend shapes on the attached skinned mesh in a repeating loop, moving weight 0 and
 * weight 1 in opposite directions through four phases that each last tTarget/2. The timer resets
 * only after 2*tTarget, so one complete return to the start weights takes twice tTarget.
 */
using UnityEngine;

public class AQUAS_BubbleMorph : MonoBehaviour {
	
	float t;
	float t2;
	
	[Header("Duration of a full morphing cycle")]
	[Space(5)]
	public float tTarget;
	
	SkinnedMeshRenderer skinnedMeshRenderer;
	
	void Start () {

		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
	}
	
	void Update () {

		t+=Time.deltaTime;
		t2+=Time.deltaTime;
		
		// With tTarget = 2, weight 0 goes 0→50→100→50→0 over four seconds while weight 1 goes
		// 50→0→50→100→50.
		if (t<tTarget/2){
			skinnedMeshRenderer.SetBlendShapeWeight(0,Mathf.Lerp(0,50,t/(tTarget/2)));
			skinnedMeshRenderer.SetBlendShapeWeight(1,Mathf.Lerp(50,0,t/(tTarget/2)));
		}else if (t>=tTarget/2 && t<tTarget){
			skinnedMeshRenderer.SetBlendShapeWeight(0,Mathf.Lerp(50,100,(t-tTarget/2)/(tTarget/2)));
			skinnedMeshRenderer.SetBlendShapeWeight(1,Mathf.Lerp(0,50,(t-tTarget/2)/(tTarget/2)));
		}else if (t>=tTarget && t<tTarget*1.5f){
			skinnedMeshRenderer.SetBlendShapeWeight(0,Mathf.Lerp(100,50,(t-tTarget)/(tTarget/2)));
			skinnedMeshRenderer.SetBlendShapeWeight(1,Mathf.Lerp(50,100,(t-tTarget)/(tTarget/2)));
		}else if (t>=tTarget*1.5f && t<tTarget*2){
			skinnedMeshRenderer.SetBlendShapeWeight(0,Mathf.Lerp(50,0,(t-tTarget*1.5f)/(tTarget/2)));
			skinnedMeshRenderer.SetBlendShapeWeight(1,Mathf.Lerp(100,50,(t-tTarget*1.5f)/(tTarget/2)));
		}else t = 0;
	}
}
