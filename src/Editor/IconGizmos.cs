using UnityEngine;

/// <summary>
/// Контейнер
/// </summary>
public class IconGizmos : MonoBehaviour
{
    /// <summary>
    /// Имя иконки
    /// </summary>
    public string nameOfIcon;

	void Start () {
	
	}
	
	void Update () {
	}

    /// <summary>
    /// An empty name draws nothing. The true flag lets the icon scale with distance.
    /// </summary>
    private void OnDrawGizmos()
    {
        // если отрисовка иконки в виде
        if (nameOfIcon.Length > 0)
        {
            Gizmos.DrawIcon(this.transform.position, nameOfIcon, true);
        }
    }
}
