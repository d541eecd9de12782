/*
 * A button whose empty Awake and OnDestroy skip the inherited setup.
 */
using UnityEngine;

public class UIUnlinkedButton : UIButton {
	protected override void Awake(){}
	protected override void OnDestroy(){}
}
