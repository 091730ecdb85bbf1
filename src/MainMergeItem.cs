/*
 * Runs a merge-slot button whose "fire" marker is stored in PlayerPrefs under the item's name as
 * level plus "#1" or "#0". OnSetFire saves the flag and restarts the jumpTime countdown. Each
 * frame, every slot whose level is not "0" counts down, and the marker is hidden and the flag
 * saved as 0 when time runs out or the stored flag is already "0".
 */
using System;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class MainMergeItem : GButton
{
	public float jumpTime;
	public float lastTime;
	public GGraph graph;
	public override void ConstructFromXML(XML xml)
	{
		base.ConstructFromXML(xml);
		jumpTime = 0;
		graph = this.GetChild("effect_comment").asGraph;
		// The hint effect prefab is wrapped in a GoWrapper, scaled by 240 to fit the UI, attached
		// to the graph and hidden until needed.
		GameObject comment = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.hengcheng_tishi));
		comment.transform.localPosition = Vector3.zero;
		GoWrapper specialEffect = new GoWrapper(comment);
		specialEffect.gameObject.transform.localScale = Vector3.one * 240;
		graph.SetNativeObject(specialEffect);
		graph.visible = false;
	}

	public void OnSetFire(bool _isfire)
	{
		PlayerPrefs.SetString(name, GetChild("level").text + (_isfire ? "#1" : "#0"));
		Debug.Log(" <color=red>上阵:::：==</color>" + _isfire);
		GetChild("fire").visible = _isfire;
		jumpTime = DataManager.JUMP_MONEY_TIME;
		string[] data = PlayerPrefs.GetString(name).Split('#');
		Debug.Log("name============" + name + "    level=" + GetChild("level").text + "   data[1]=" + data[1]);
    }

    protected override void OnUpdate()
    {
        if (GetChild("level").text != "0")
        {
            OnJumpMoney();
        }
    }
    public void OnJumpMoney()
	{
		jumpTime -= Time.deltaTime;
		lastTime = jumpTime;
		string[] data= PlayerPrefs.GetString(name).Split('#');
		// For example, a stored "3#1" keeps the marker shown until jumpTime reaches 0, after which
		// "3#0" is written.
		if (jumpTime <= 0||data[1]=="0")
		{
			GetChild("fire").visible = false;
            PlayerPrefs.SetString(name, GetChild("level").text + "#0");
		}
		else{
			GetChild("fire").visible = true;
		}

	}
}
