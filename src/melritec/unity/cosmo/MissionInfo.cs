/*
 * Plain data record for one mission: scene name, display name, description, unit count, the
 * awailable array and required stars, all set through the constructor.
 */
using System;

namespace melritec.unity.cosmo
{
public class MissionInfo : Object {

	public MissionInfo(string pSceneName, string pName, string pDescription, int pUnitsCount, int[] pAwailable, int pRequireStars){
		sceneName = pSceneName;
		name = pName;
		description = pDescription;
		unitsCount = pUnitsCount;
		awailable = pAwailable;
		requireStars = pRequireStars;
		}
		public string sceneName;
		public string name;
		public string description;
		public int unitsCount;
		public int[] awailable;
		public int requireStars; 
	}
}
