/*
 * Game Creator instruction that switches a parent's children on by order. The first floor(amount)
 * children are activated and every later child is deactivated.
 */
using UnityEngine;
using System.Threading.Tasks;
using GameCreator.Runtime.VisualScripting;
using GameCreator.Runtime.Common;

[System.Serializable]
[Title("Enable Children Up To Number")]
[Category("GameObject/Enable Children Up To Number")]
[Image(typeof(IconCubeSolid), ColorTheme.Type.Orange)]
[Description("Enables children of a GameObject up to a specified number")]

public class InstructionEnableChildrenUpTo : Instruction
{
	[SerializeField]
	private PropertyGetGameObject parent = new PropertyGetGameObject();

	[SerializeField]
	private PropertyGetDecimal amount = new PropertyGetDecimal();

	public override string Title => 
		$"Enable Children of {this.parent} up to {this.amount}";

	protected override Task Run(Args args)
	{
		GameObject theParent = this.parent.Get(args);
		// Flooring means 2.9 enables children 0 and 1, and zero or a negative amount disables
		// every child.
		int maximumToEnable = Mathf.FloorToInt((float)this.amount.Get(args));

		if (theParent == null)
		{
			return DefaultResult;
		}

		for (int i = 0; i < theParent.transform.childCount; i++)
		{
			theParent.transform.GetChild(i).gameObject.SetActive(i < maximumToEnable);
		}

		return DefaultResult;
	}
}
