/*
 * Shows a guide overlay that copies a target button's resource, title and icon into its loader. It
 * disposes itself when that button is clicked, and pressing P moves the loader onto the button's
 * position.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
public class GuideLayerUI : GComponent
{

	private GLoader gcom_guide;
	private GButton guide_btn;
	public override void ConstructFromXML(XML cxml)
	{
		gcom_guide = this.GetChild("guide_load").asLoader;
	}

	public void OnGuideBtn(GButton btn){
		Debug.Log("btn = " + btn.title);
		gcom_guide.url = btn.resourceURL;
		gcom_guide.component.asButton.title = btn.title;
		gcom_guide.component.asButton.icon = btn.icon;

		guide_btn = btn;

		btn.onClick.Add(()=>{
			Debug.Log("btn name = " + guide_btn.name);
			Dispose();
		});
	}


	protected override void OnUpdate()
	{
		if(Input.GetKeyDown(KeyCode.P)){
			gcom_guide.position = guide_btn.position;
			Debug.Log("pso");
		}
	}


}
