/*
 * A numbered list of buttons (buttons, modes or scenes). usePress says presses are reported
 * through setPress; hasCurrent says the list has a current item, whose index is current (-1 for
 * none).
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
	{
		public const string cSuffix = ":list";

		public bool usePress { get; set; }
		public bool hasCurrent { get; set; }
		public int current { get; set; } = -1;

		/// <summary>
		/// True for a component to leave out of the list; a plain list has none.
		/// </summary>
		public bool isAux(string component)
		{
			return false;
		}

		public virtual void setPress(int index, string[] values) { }
	}
}
