/*
 * Turns on each art object whose publisher type matches Settings.publisher, and leaves the others
 * as they are. Process is virtual, so a subclass can change the choice.
 */
using UnityEngine;

public class PublisherArtController : MonoBehaviour
{
    [System.Serializable]
    public class PublisherArt
    {
        public DataPathProvider.PublisherType type;
        public GameObject art;
    }
    
    public PublisherArt[] art;
    
    void Start()
    {
        Process();
    }
    
	public virtual void Process()
	{
        for (int i = 0; i < art.Length; i++)
        {
            if (art[i].type == Settings.publisher)
            {
                art[i].art.SetActive(true);
            }
        }
	}
	
}
