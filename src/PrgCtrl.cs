/*
 * Controls a loading panel with a percent label, a message label and a fill image. The panel
 * prefab is instantiated under UIRoot.Instance.tipsRoot the first time g1stUi is read, and that
 * one panel is shared by every PrgCtrl. Each instance finds its widgets by name in Show1stUi, so
 * Show1stUi must run before SetPrgMsg or SetProgress. Every method returns this so calls can be
 * chained.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PrgCtrl
{
    static GameObject _g1stUi;

    public static GameObject g1stUi
    {
        get
        {
            if(_g1stUi == null)
            {
                _g1stUi = Object.Instantiate(Resources.Load<GameObject>("Loading/PrgPanel"), UIRoot.Instance.tipsRoot.transform);
            }
            return _g1stUi;
        }
    }

    Text lblPrg;
    Text lblMsg;
    Text lblVersion;
    Image imgPrg;
    public PrgCtrl Show1stUi()
    {
        g1stUi.SetActive(true);
        if (lblPrg == null)
        {
            // GameObject.Find returns only active objects, so the panel has to be activated before
            // this lookup.
            lblPrg = GameObject.Find("lblPrg").GetComponent<Text>();
            lblMsg = GameObject.Find("lblMsg").GetComponent<Text>();
            imgPrg = GameObject.Find("imgPrg").GetComponent<Image>();
        }
        SetProgress(0, true);
        return this;
    }

    public PrgCtrl Hide1stUi()
    {
        g1stUi.SetActive(false);
        return this;
    }

    
    public PrgCtrl SetPrgMsg(string msg)
    {
        lblMsg.text = msg;
        return this;
    }

    
    public PrgCtrl SetProgress(float p, bool immediately = false)
    {
        // The percent is floored, so 0.456 shows "45".
        lblPrg.text = Mathf.FloorToInt(p * 100).ToString();
        // immediately true sets the fill at once, which Show1stUi uses to reset. Otherwise the fill tweens
        // over 0.15 s.
        if (!immediately)
        {
            imgPrg.DOFillAmount(p, 0.15f);
        }
        else
        {
            imgPrg.fillAmount = p;
        }
        return this;
    }
   
}
