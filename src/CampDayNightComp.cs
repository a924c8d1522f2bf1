/*
 * Whenever range is set, writes the 0–1 value to the _LightRange float on the shared material of
 * every MeshRenderer under this object.
 */
using System;
using UnityEngine;

public class CampDayNightComp : MonoBehaviour
{
    [Range(0, 1)] [SerializeField] private float _range = 0;

    public float range
    {
        set
        {
            _range = value;
            Change();
        }
        get
        {
            return _range;
        }
    }

    private void Change()
    {
        var mrs = transform.GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in mrs)
        {
            // Because sharedMaterial is the material asset itself, every other renderer that uses
            // it changes too.
            mr.sharedMaterial.SetFloat("_LightRange", range);
        }
    }
}
