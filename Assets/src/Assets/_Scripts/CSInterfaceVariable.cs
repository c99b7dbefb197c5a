// A variable of the CSInterface bridge: a boolean, a float and a string value, and a function-call flag
// that a script raises and another one takes (each raised call is taken once).
public class CSInterfaceVariable {

	private bool booleanValue;
	private float floatValue;
	private string stringValue;
	private bool functionCall;

	public bool GetBoolean() {
		return booleanValue;
	}

	public void SetBoolean(bool value) {
		booleanValue = value;
	}

	public float GetFloat() {
		return floatValue;
	}

	public void SetString(string value) {
		stringValue = value;
	}

	public void SetFunctionCall() {
		functionCall = true;
	}

	/// <summary>
	/// Reading clears the flag, so only the first reader after SetFunctionCall gets true, and
	/// several raises before one read count as one.
	/// </summary>
	public bool GetFunctionCall() {
		if (functionCall) {
			functionCall = false;
			return true;
		}
		return false;
	}
}
