/*
 * Hides one object and later restores the active state recorded at construction or at the last
 * UpdateValue call.
 */
using UnityEngine;

public class GameObjectDisabler {
	private bool       m_WasActive;
	private GameObject m_GO;

	public GameObjectDisabler(GameObject go) {
		m_GO         = go;
		m_WasActive = m_GO.activeSelf;
	}

	public void UpdateValue() {
		m_WasActive = m_GO.activeSelf;
	}

	public void Apply() {
		m_GO.SetActive(false);
	}

	public void Revert() {
		m_GO.SetActive(m_WasActive);
	}
}
