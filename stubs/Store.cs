// Stand-in for the store's billing service, which is not rebuilt here: every purchase answers
// unpaid. Only a test's own call sets paid.
using UnityEngine;

public static class Store {
	public static bool paid;

	public static bool Buy (string product){
		Engine.Ask ("store: buy " + product + (paid ? ", paid" : ", unpaid"));
		return paid;
	}
}
