/*
 * Empty singleton type; all of its behaviour comes from Singleton<TestEnemyBot>.
 */
using UnityEngine;

namespace LineWars.View {
	public class TestEnemyBot : Singleton<TestEnemyBot> {
		
	}
}
