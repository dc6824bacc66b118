/*
 * Carries the current element's data string to ifaceNavigated event handlers.
 */
namespace IfaceControlLib {
	public class IfaceNavigatedArgs {
		public string currentElementData;
	}
}
