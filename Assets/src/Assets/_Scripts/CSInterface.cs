using System.Collections.Generic;

// Bridge of named variables between the scene scripts: every script that connects to the same name
// shares the same CSInterfaceVariable.
public static class CSInterface {

	private static Dictionary<string, CSInterfaceVariable> variables = new Dictionary<string, CSInterfaceVariable>();

	/// <summary>
	/// The first connect to a name creates the variable, and later connects return that same
	/// instance, so every caller shares its values; a null name throws.
	/// </summary>
	public static CSInterfaceVariable ConnectToVariable(string name) {
		CSInterfaceVariable variable;
		if (!variables.TryGetValue(name, out variable)) {
			variable = new CSInterfaceVariable();
			variables.Add(name, variable);
		}
		return variable;
	}
}
