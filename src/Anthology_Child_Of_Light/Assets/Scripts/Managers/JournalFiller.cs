/*
 * Lays out the journal notes held by JournalManager into fixed-size pages and hands the result to
 * JournalAndMapManager as position metrics. Initialize measures a page from FirstPage's collider,
 * then ReFillingText runs the build once. Notes with UseTrigger are grouped into clusters by their
 * end and begin markers. Each text is split at indention markers and word-wrapped into lines, and
 * lines and pictures are packed into pages by accumulated height. VisObjectsPlacing then lays them
 * out on alternating sheets, records their local positions and destroys the temporary objects. The
 * FromMetrics methods recreate objects from such positions, reapplying the same top-edge shift,
 * and the number and button helpers update the page counters and arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class JournalFiller : MonoBehaviour 
{	
	/// <summary>
	/// Named values for the isVisible argument of ReFillingText; they only set the alpha of the
	/// built content.
	/// </summary>
	[HideInInspector]
	public  static bool 	FALSE_CONTENT_VISIBLE 	= false;
	[HideInInspector]
	public	  static bool	TRUE_CONTENT_VISIBLE 	= true;

	public		GameObject	FirstPage, SecondPage;
	public		GameObject	FirstNumber, SecondNumber;
	public		GameObject  NextPageButton, PrevPageButton;
	public		Camera		ViewCamera;
	/// <summary>
	/// Token that marks a paragraph start in localized text; text is split at it, and after
	/// wrapping it is replaced by six spaces.
	/// </summary>
	public		string		IndentionMarker 		= "[Indention]";

	private		JournalManager 	JM;
	private 	LocalizationManager LM;
				
	[HideInInspector]
	public		PageInfo			pageInfo 	= new PageInfo();
	[HideInInspector]				
	protected	List<PageNote>  	AllPageNotes = new List<PageNote>();
	protected	List<PageCluster>	pageClusters = new List<PageCluster>();


	public class EmptySpace
	{
				/// <summary>
				/// Set by the int constructor; not read anywhere in this class.
				/// </summary>
				public int howMachSpaces 		= 1;
		private static  float spaceValue 		= 0;
				public	static float SpaceValue	{
															get{return spaceValue;				}
															// The setter stores twice the assigned value, so
															// Initialize's height/100 gives a gap of height/50
															// (a page 10 units tall gets 0.2 per EmptySpace).
															set{spaceValue 		= value * 2f;	}
				}

		public EmptySpace(){
		}

		public EmptySpace(int number){
			howMachSpaces 		= number;
		}
	}

	/// <summary>
	/// One text item already split into paragraphs, each of them a list of wrapped lines, plus the
	/// font they were measured with.
	/// </summary>
	public class Indention
	{
		public tk2dFontData 		font;
		public List<List<string>> 	text;

		public Indention(List<List<string>> t, tk2dFontData f){
			font 	= f;
			text 	= t;
		}
	}

	public class PageInfo
	{
		public float 	 width;
		public float 	 height;
		public Vector2 	 shifting 	= Vector2.zero;

		public PageInfo(){
		}
	}

	/// <summary>
	/// Holds one page's layout items in order: tk2dTextMesh, tk2dSprite or EmptySpace. Parent is
	/// the temporary GameObject made in VisObjectsPlacing.
	/// </summary>
	public class Page
	{
		public	Transform 	Parent;
		public	ArrayList 	visObjects 	= new ArrayList();
	}

	/// <summary>
	/// The pages built from one cluster; Trigger is copied from the cluster's first note.
	/// </summary>
	public class PageNote
	{
			public	List<Page> 	Pages 	= new List<Page>();
			public	int	CountOfpages	{get{return Pages.Count;}}
			public	string 		Trigger = string.Empty;
	}

	public class PageCluster
	{
		/// <summary>
		/// Marker comes from the BeginMarker of the cluster's first note; NEW_TURN adds a leading
		/// empty page.
		/// </summary>
		public	JournalManager.JournalNote.JOURNAL_NOTE_MARKER Marker;
		public	List<JournalManager.JournalNote> Notes = new List<JournalManager.JournalNote>();
	}
	
	public void Initialize()
	{
		// Must run before ReFillingText, because the first build destroys both BoxColliders this
		// size is read from.
		pageInfo.width 		= FirstPage.GetComponent<BoxCollider>().bounds.size.x;
		pageInfo.height		= FirstPage.GetComponent<BoxCollider>().bounds.size.y;
		pageInfo.shifting  	= new Vector2(0, pageInfo.height/2);

		EmptySpace.SpaceValue = pageInfo.height/100;

		JM = GlobalsBridge.Instance.JournalManager;
		// Registers this component with JournalManager.
		JM.JourFiller 	= this;
		LM = GlobalsBridge.Instance.LocalizationManager;

		ReFillingText(FALSE_CONTENT_VISIBLE);
	}

	public void ReFillingText(bool isVisible){
		// Builds the layout only on the first call that finds no page notes; every call still asks
		// JournalAndMapManager to rebuild its true-trigger pages.
		if(AllPageNotes.Count == 0){		
			pageClusters	= ParseMarkersFromJournalManager();

			var listVisObjects = CreateVisualObjectSequance(ref pageClusters);
			AllPageNotes = CreatePagesFromAllClusters(listVisObjects, isVisible);

            VisObjectsPlacing(AllPageNotes);

			// The colliders are only needed for measuring, so they are removed after the layout is
			// built.
			Destroy(FirstPage.GetComponent<BoxCollider>());
			Destroy(SecondPage.GetComponent<BoxCollider>());
		}

		JournalAndMapManager.instance.FormingPagesWithTrueTriggers();
	}
	
	public void ReleaseFillingText(){
		// A time of 0 destroys the sheet children at once, with no fade.
		ClearPages(0);
		JournalAndMapManager.instance.FormingPagesWithTrueTriggers();
	}
	
	/// <summary>
	/// Turns each cluster into a flat ArrayList of layout items: an EmptySpace before every note,
	/// one Indention per text and one sprite per picture, with pictures kept between EmptySpaces.
	/// </summary>
	private List<KeyValuePair<PageCluster, ArrayList>> CreateVisualObjectSequance(ref List<PageCluster> pClusters){
		
		var listVisObjects 	= new List<KeyValuePair<PageCluster, ArrayList>>();
		
		foreach(PageCluster pCluster in pClusters){
			
			var visObjects 		= new ArrayList();

			for(int i=0; i<pCluster.Notes.Count; i++){

				var note 	     = pCluster.Notes[i];

				visObjects.Add(new EmptySpace());

				foreach(var content in note.Content){
												
						if(content.GetJournalType() == JournalManager.JournalNote.JOURNAL_OBJECT_TYPE.TEXT){
						
							// Instantiates the localized style only to get the text and its font;
							// the object is destroyed below.
							var tMesh = CreateTextFromLocalization(content.Text.Text, content.Text.FontItem);
							
								var structures = CreateIndentions(tMesh.text, tMesh.font, pageInfo.width);
								
									var futureIndetions = new List<List<string>>();
									foreach(string structure in structures){
										futureIndetions.Add(CreateIndention(structure, tMesh.font, pageInfo.width));
									}
									
									for(int j=0; j<futureIndetions.Count; j++){
										var futureIndetion = futureIndetions[j];
										// The List is a reference type, so the replacements change
										// the lists kept in futureIndetions.
										TabulationRaplace(ref futureIndetion);
									}
									
								// Destroy is deferred to the end of the frame, so tMesh.font can
								// still be read on the next line.
								Destroy(tMesh.gameObject);
							
							visObjects.Add(new Indention(futureIndetions, tMesh.font));
						}
						
						if(content.GetJournalType() == JournalManager.JournalNote.JOURNAL_OBJECT_TYPE.PICTURE){
							var picture = CreatePicture(JournalAndMapManager.instance.JournalSpriteCollection, content.Picture.spriteId);
								// The list is never empty here, because every note starts with an
								// EmptySpace, so a second space is not stacked before a picture.
								if(!(visObjects[visObjects.Count-1] is EmptySpace))
									visObjects.Add(new EmptySpace());
								visObjects.Add(picture);
								visObjects.Add(new EmptySpace());
						}
				}

			}

			listVisObjects.Add(new KeyValuePair<PageCluster, ArrayList>(pCluster, visObjects));
		}

		return listVisObjects;
	}

	/// <summary>
	/// Packs each cluster's items into pages by summing their heights against pageInfo.height. When
	/// an item overflows, the page is closed and the item is retried on a new page. Clusters that
	/// produce no non-empty page are dropped.
	/// </summary>
	private List<PageNote> CreatePagesFromAllClusters(List<KeyValuePair<PageCluster, ArrayList>> listVisObjects, bool isVisible){

		var defaultColor 	= new Color(1, 1, 1, isVisible ? 1:0);
		// Text colour with alpha 0 or 1, as chosen by isVisible.
		var	controlColor	= new Color(0.25f, 0.11f, 0.11f, isVisible ? 1:0);
	
		// A local list; it shadows the field of the same name, which the caller assigns.
		var AllPageNotes 	= new List<PageNote>();
				
		foreach(var cluster in listVisObjects){
			
			var pages 		= new List<Page>();
			var newPage 	= new Page();

			float 	distance 	= 0;
			
			if(cluster.Key.Marker == JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NEW_TURN){
				// Starts the cluster with an empty page; VisObjectsPlacing resets its sheet
				// counter on empty pages.
				pages.Add(newPage);
				newPage 		= new Page();
			}
			
			for(int j=0; j<cluster.Value.Count; j++){
				
				if(cluster.Value[j] is Indention){
					var deviation 		= (Indention)cluster.Value[j];
					
					// Each paragraph gets its own text mesh, and lines are appended until the
					// running height passes the page height.
					foreach(List<string> indentions in deviation.text){
						
						var tMesh		= Createtk2dTextMeshEmptyText(deviation.font, controlColor);
							for(int k=0; k<indentions.Count; k++){
								string str 		= indentions[k];

								tMesh.text 		= tMesh.text + str + "\n";
								tMesh.maxChars 	= tMesh.text.Length + 1;	

								float deltaY 	= tMesh.GetMeshDimensionsForString(str).y;
								distance 		+= Mathf.Abs(deltaY);

								// On overflow the last line and its newline are cut off, the mesh
								// is closed on the current page, and --k retries that line in a
								// fresh mesh on a new page with distance reset to 0.
								if(distance > pageInfo.height){

									tMesh.text 		= tMesh.text.Substring(0, tMesh.text.Length - str.Length - 1);
									tMesh.maxChars 	= tMesh.text.Length + 1;

									newPage.visObjects.Add (tMesh);

									pages.Add(newPage);
									newPage			= new Page();

									--k;
									tMesh = Createtk2dTextMeshEmptyText(deviation.font, controlColor);
									distance 		= 0;
								}
							}
							newPage.visObjects.Add (tMesh);
					}
				}
				else if(cluster.Value[j] is tk2dSprite){
					var sprite = (tk2dSprite)cluster.Value[j];
					sprite.color 		= defaultColor;
					sprite.viewCamera 	= ViewCamera;
					sprite.MakePixelPerfect();
					float deltaY 		= sprite.GetComponent<MeshRenderer>().bounds.size.y;
					distance 			+= deltaY;
					// A picture taller than a whole page could never fit, so it is logged and
					// skipped, and its height is taken back; continue also skips the overflow
					// check below.
					if(deltaY > pageInfo.height){
						Debug.LogError("Picture " + sprite.GetSpriteTextureName() +" have a very big height. This height greater journal height! ");
						distance		-= sprite.GetComponent<MeshRenderer>().bounds.size.y;
						continue;
					}
					newPage.visObjects.Add (sprite);
				}	

				else if(cluster.Value[j] is EmptySpace){
					// A space is kept if the page already has content, or if the page is empty and
					// a picture follows. Other spaces at the top of a page are dropped and add no
					// height.
					if(newPage.visObjects.Count > 0 ||
									newPage.visObjects.Count == 0 && j+1 < cluster.Value.Count && cluster.Value[j+1] != null && cluster.Value[j+1] is tk2dSprite){
						newPage.visObjects.Add (cluster.Value[j]);
						distance		+= EmptySpace.SpaceValue;
					}
				}
				
				// Only a sprite or a space can still overflow here, because the text loop already
				// splits at the page height. The item just added is removed, the page is kept if
				// anything is left, and --j retries the item on a new page.
				if(distance > pageInfo.height){
					newPage.visObjects.RemoveAt(newPage.visObjects.Count-1);
					if(newPage.visObjects.Count > 0){
						pages.Add(newPage);
					}
					newPage 		= new Page();
					--j;
					distance 		= 0;
				}
			}
			
			if(newPage.visObjects.Count > 0)
				pages.Add(newPage);
			// The leading NEW_TURN page stays in the list even though it is empty.
			if(pages.Exists(p => p.visObjects.Count > 0)){
				var pageNote 		= new PageNote();
				pageNote.Pages  	= pages;
				pageNote.Trigger	= cluster.Key.Notes[0].Trigger;
				AllPageNotes.Add(pageNote);
			}
		}
		
		return AllPageNotes; 
	}
	
	/// <summary>
	/// Builds a temporary GameObject per page on FirstPage or SecondPage and stacks its items
	/// downward from y = 0. It copies their local positions into JournalAndMapManager.JournalNotes
	/// and then destroys all the page objects.
	/// </summary>
	private void VisObjectsPlacing(List<PageNote> pageNotes){

		int turnIndex = 0;
		
		foreach(var pageNote in pageNotes){

			var pages 	= pageNote.Pages;	
				
			for(int k = 0; k < pages.Count; k++){
				
				var page		= new GameObject();
				page.name 		= "Page" + k;
				// An empty page, such as the NEW_TURN placeholder, resets the counter, so that
				// placeholder goes on FirstPage and the next page goes on SecondPage.
				if(pages[k].visObjects.Count == 0)
					turnIndex = 0;
				
				var sheet		= (turnIndex % 2 == 0)? FirstPage:SecondPage;
				
				page.transform.parent 			= sheet.transform;
				page.transform.localPosition 	= Vector3.zero;
				
				pages[k].Parent 	= page.transform;

				// Running y offset; it decreases by each item's height.
				float palely 	= 0;
				
				foreach(var visObject in pages[k].visObjects){
					
					if(visObject is tk2dTextMesh){
						
						var textMesh = (tk2dTextMesh)visObject;
						textMesh.gameObject.transform.parent 		= page.transform;
						
						var textMeshDim 	= textMesh.GetMeshDimensionsForString(textMesh.text);
						var deltaY		 	= Mathf.Abs(textMeshDim.y);
						var pageDim			= new Vector2(-pageInfo.width/2, pageInfo.height/2);
						
						// Text meshes use the MiddleLeft anchor, so y is set to the line block's
						// centre and x is moved to the page's left edge.
						textMesh.gameObject.transform.localPosition = new Vector3(0, palely - deltaY/2, 0);
						textMesh.gameObject.transform.Translate(new Vector2(pageDim.x, 0));					
						palely			-= deltaY;
					
					}else if(visObject is tk2dSprite){
			

						var sprite 			= (tk2dSprite)visObject;
						sprite.viewCamera 	= ViewCamera;
						sprite.MakePixelPerfect();
						sprite.gameObject.transform.parent 	= page.transform;
						var bounds 			= sprite.GetComponent<MeshRenderer>().bounds;
						var deltaY 			= bounds.size.y;

						// Sprites are centred horizontally at x 0.
						sprite.gameObject.transform.localPosition 	= new Vector3(0, palely - deltaY/2, 0);
						
						palely					-= deltaY;
					
					}
					else if(visObject is EmptySpace){
						palely					-= EmptySpace.SpaceValue;
					}
				}

				// Moves the page up by half its height so that the offsets start from the top
				// edge, and hides it because it is only used for measuring.
				page.transform.Translate(pageInfo.shifting);
				page.SetActive(false);

				turnIndex++;
			}

		}

		var	AllTMeshes 	= new List<JournalAndMapManager.JournalNote>();
		
		foreach(var pageNote in pageNotes){
			var result = new JournalAndMapManager.JournalNote();
			result.trigger = pageNote.Trigger;
			foreach(var page in pageNote.Pages){
				var res = new JournalAndMapManager.JournalPage();
				foreach(var visObject in page.visObjects){
					if(visObject is tk2dTextMesh){
						
						var textMesh = (tk2dTextMesh)visObject;
						// Records localPosition relative to the page object, which excludes the
						// page's shift; the FromMetrics methods reapply pageInfo.shifting when
						// they rebuild.
						res.Texts.Add(JournalAndMapManager.JournalPage.CreateTextContent(textMesh.transform.localPosition, textMesh.text, textMesh.font));
						
					}else if(visObject is tk2dSprite){
						var pic = (tk2dSprite)visObject;
						res.Pictures.Add(JournalAndMapManager.JournalPage.CreatePictureContent(pic.transform.localPosition, pic.Collection, pic.spriteId));
					}
				}
				// Empty lists are stored as null, not as empty lists.
				if(res.Pictures.Count == 0) 	res.Pictures = null;
				else							res.Pictures.TrimExcess();
				if(res.Texts.Count == 0)    	res.Texts = null;
				else							res.Texts.TrimExcess();
				result.pages.Add(res);
			}

			result.pages.TrimExcess();
			AllTMeshes.Add(result);
		}

		AllTMeshes.TrimExcess();

		JournalAndMapManager.instance.JournalNotes = AllTMeshes;
		
		foreach(var pageNote in pageNotes){
			for(int i = pageNote.Pages.Count - 1; i >= 0; i--)
				Destroy(pageNote.Pages[i].Parent.gameObject);
		}
		
	}

	/// <summary>
	/// Works on a copy of JM.Notes and keeps only the notes with UseTrigger set.
	/// </summary>
	private List<JournalManager.JournalNote> FormingAllPageNotes(){
		
		var allPageNotes 	= new List<JournalManager.JournalNote>();
		var notes 			= new List<JournalManager.JournalNote>(JM.Notes);
		
		foreach(var n in notes){
			if(n.UseTrigger){
				allPageNotes.Add(n);
			}
		}
		
		return allPageNotes;
	}
	
	/// <summary>
	/// Groups notes into clusters in two passes. The first pass walks backward, so that each note
	/// with an EndMarker closes a run. Example: A, B(end), C, D(end), E gives [A,B], [C,D], [E].
	/// Each run's first note then takes the previous run's EndMarker as its BeginMarker, so C gets
	/// B's marker and E gets D's.
	/// </summary>
	private List<PageCluster> ParseMarkersFromJournalManager(){
		
		var allPageNotes 	= FormingAllPageNotes();

		var pCluster		= new PageCluster();

		var result			= new List<PageCluster>();
		
		for(int i=allPageNotes.Count-1; i>=0; i--){
			
			var pageNote 	= allPageNotes[i];
			
			if(pageNote.EndMarker != JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NONE){
				
				pCluster 	= new PageCluster();
				pCluster.Notes.Add(pageNote);
				
			}else{
				
				pCluster.Notes.Add(pageNote);
				
			}
			
			// The same cluster is visited once per note, so Contains stops it from being added
			// twice.
			if(!result.Contains(pCluster) && pCluster.Notes.Count > 0)
				result.Add(pCluster);
		}

		result.Reverse();
		
		foreach(var res in result){
			if(res.Notes.Count > 0)
				res.Notes.Reverse();
		}

		for(int i=0; i<result.Count; i++){
			int nextIndex = i+1;
			if(nextIndex < result.Count){
				// Writes to the shared note objects, so the BeginMarker also changes in JM.Notes.
				result[nextIndex].Notes[0].BeginMarker = result[i].Notes[result[i].Notes.Count-1].EndMarker;
			}
		}
		
		pCluster	= new PageCluster();
		
		var finalResult		= new List<PageCluster>();
		
		// Second pass: a note with a BeginMarker starts a new cluster carrying that marker; notes
		// before the first such note share the initial cluster.
		foreach(var res in result){
			
			foreach(var note in res.Notes){
				
				if(note.BeginMarker != JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NONE){
					
					pCluster 		= new PageCluster();
					pCluster.Marker = note.BeginMarker;
					pCluster.Notes.Add(note);
					
				}else{
					
					pCluster.Notes.Add(note);
					
				}
				
				if(!finalResult.Contains(pCluster) && pCluster.Notes.Count > 0)
					finalResult.Add(pCluster);
			}
		}
		
		pageClusters = finalResult;
		
		// A first cluster without a marker is treated as NEW_PAGE.
		if(pageClusters.Count > 0 && pageClusters[0].Marker == JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NONE)
			pageClusters[0].Marker = JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NEW_PAGE;
		
		return pageClusters;
	}
	
	private void TabulationRaplace(ref List<string> strings){
		for(int i=0; i<strings.Count; i++){
			if(strings[i].IndexOf(IndentionMarker) >= 0)
				strings[i] = strings[i].Replace(IndentionMarker, "      ");
		}
	}
	
	/// <summary>
	/// Splits the text before each IndentionMarker, working from the end, and keeps the marker at
	/// the start of each piece. Example: "A[Indention]B" gives ["A", "[Indention]B"]. A marker at
	/// index 0 stays attached to the rest, and empty text yields one empty string.
	/// </summary>
	private List<string> CreateIndentions(string text, tk2dFontData font, float width){
		
		var strings = new List<string>();
		
		int result 		= 0;
		
		while((result = text.LastIndexOf(IndentionMarker)) > 0){
			
			string select = text.Substring(result, text.Length - result);
			text = text.Substring(0, result);
			strings.Add(select);
			
		}
		
		if(text.Length > 0) 	strings.Add(text);
		if(strings.Count == 0)	strings.Add(text);
		
		
		strings.Reverse();
		
		return strings;
	}
	
	/// <summary>
	/// Flattens newlines and runs of spaces into single spaces, then lets a temporary tk2dTextMesh
	/// word-wrap the text to the page width and returns the wrapped lines.
	/// </summary>
	private List<string> CreateIndention(string text, tk2dFontData font, float width){
		
		
		text = text.Trim();
		while(text.IndexOf("\n") >= 0)
			text = text.Replace("\n", " ");
		
		while(text.IndexOf("  ") >= 0) 
			text = text.Replace("  ", " ");
		
		text = text.Trim();
		
		
		var newGO 					= new GameObject();
		var newTextMesh				= newGO.AddComponent<tk2dTextMesh>();
		newTextMesh.viewCamera 		= ViewCamera;
		newTextMesh.font			= font;
		newTextMesh.MakePixelPerfect();
		
		newTextMesh.formatting		= true; 
		// Converts the page width from world units into font texels for the wrap limit.
		newTextMesh.wordWrapWidth	= (int)(width/newTextMesh.font.texelSize.x); 
		newTextMesh.text			= text.Trim();
		newTextMesh.text			= newTextMesh.FormatText();
		newTextMesh.maxChars		= text.Length + 1;
		

		string[] lines				= newTextMesh.text.Split(new char[]{'\n'});

		
		var result					= new List<string>();
		foreach(string line in lines){
			result.Add(line);
		}
		
		Destroy(newGO);
		
		return result;
	}
	
	private tk2dSprite CreatePicture(tk2dSpriteCollectionData newCollection, int newSpriteId){
		var newGO 				= new GameObject();

		var sprite				= newGO.AddComponent<tk2dSprite>();
		sprite.viewCamera 		= ViewCamera;
		sprite.SwitchCollectionAndSprite(newCollection, newSpriteId);
		sprite.MakePixelPerfect();
		
		return sprite;
	}
	
	/// <summary>
	/// Returns null if there is no current localization or no tk2d style with the name fontItem.
	/// </summary>
	private tk2dTextMesh CreateTextFromLocalization(string text, string fontItem){

		tk2dTextMesh result = null;

		if(LM.CurLocalization != null){
			var style = LM.CurLocalization.GetItem(fontItem) as Localizedtk2dStyle;
			if(style != null){
				var go					= style.InstanciateFont("Text");
				result					= go.GetComponent<tk2dTextMesh>();
				result.text				= text;
				result.viewCamera 		= ViewCamera;
				result.Commit();
			}else
				Debug.LogWarning(" Please, instantiate a font : " + fontItem);
		}

		return result;
	}

	private tk2dTextMesh Createtk2dTextMeshEmptyText(tk2dFontData font, Color color){

		var newGO 				= new GameObject();
		var newTextMesh			= newGO.AddComponent<tk2dTextMesh>();
		newTextMesh.viewCamera 	= ViewCamera;
		newTextMesh.font		= font;
		newTextMesh.text		= string.Empty;
		// With the MiddleLeft anchor, VisObjectsPlacing can position the text by its left edge and
		// vertical centre.
		newTextMesh.anchor		= TextAnchor.MiddleLeft;
		newTextMesh.color		= color;
		
		newTextMesh.Commit();
		newTextMesh.MakePixelPerfect();
		
		return newTextMesh;
	}
	
	/// <summary>
	/// Rebuilds a text from recorded metrics, starting transparent. An even number places it on
	/// FirstPage and an odd one on SecondPage, and the same shift as in VisObjectsPlacing is added
	/// back.
	/// </summary>
	public tk2dTextMesh CreateTextFromMetrics(Vector3 pos, string text, tk2dFontData font, int number){
		
		var 	newGO 				= new GameObject();
		var 	to 					= newGO.AddComponent<tk2dTextMesh>();
		to.viewCamera 				= ViewCamera;
		to.font						= font;
		to.text						= text;
		to.anchor					= TextAnchor.MiddleLeft;
		to.maxChars					= text.Length + 1; 
		to.color 					= new Color(0.25f, 0.11f, 0.11f, 0);
		to.transform.parent			= (number % 2 == 0)? FirstPage.transform : SecondPage.transform;
		to.transform.localPosition 	= pos;

		to.MakePixelPerfect();
		
		to.transform.Translate(pageInfo.shifting);
		return to;
	}

	public void ClearPages(float time){
		
		if(FirstPage.transform.childCount > 0){
			var cnt = FirstPage.transform.childCount;
			for(int i = cnt - 1; i >= 0; i--){
				var gox =  FirstPage.transform.GetChild(i).gameObject;
				
				if(time != 0){
					// With a time above 0, only the child's own alpha fades (includechildren
					// false), and the child is destroyed once the fade time has passed.
					iTween.ColorTo(gox, iTween.Hash("a", 0, "time", time, "includechildren", false));
					Destroy(gox, time);
				}else
					Destroy(gox);
			}
		}
		
		if(SecondPage.transform.childCount > 0){
			var cnt = SecondPage.transform.childCount;
			for(int i = cnt - 1; i >= 0; i--){
				var gox =  SecondPage.transform.GetChild(i).gameObject;
				
				if(time != 0){
					iTween.ColorTo(gox, iTween.Hash("a", 0, "time", time, "includechildren", false));
					Destroy(gox, time);
				}else
					Destroy(gox);
			}
		}
	}
	
	/// <summary>
	/// Picture counterpart of CreateTextFromMetrics, with the same parity rule and the same shift.
	/// </summary>
	public tk2dSprite CreatePictureFromMetrics(Vector3 pos, tk2dSpriteCollectionData newCollection, int newSpriteId, int number){
		
		var 	newGO 				= new GameObject();
		var 	sprite				= newGO.AddComponent<tk2dSprite>();
		sprite.viewCamera 			= ViewCamera;
		sprite.SwitchCollectionAndSprite(newCollection, newSpriteId);
		sprite.transform.parent		= (number % 2 == 0)? FirstPage.transform : SecondPage.transform;
		sprite.transform.localPosition 	= pos;

		sprite.MakePixelPerfect();
		
		sprite.transform.Translate(pageInfo.shifting);
		
		return sprite;
	}
	
	public void InstanceNumber(ref GameObject go, string text){
		// Creates the counter text from the JournalNumber style on the first call and afterwards
		// only updates it. Example: text "3" with 7 true pages shows "3/7".
		if(go.GetComponentInChildren<tk2dTextMesh>() == null){
			
			var numbersFont = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem("JournalNumber") as Localizedtk2dStyle;
			
			var txtMesh				= numbersFont.InstanciateFont(go.name);
			var components			= txtMesh.GetComponent<tk2dTextMesh>();
			components.viewCamera 	= ViewCamera;
			components.text			= text + "/" + Mathf.CeilToInt(JournalAndMapManager.instance.TruePages.Count);
			components.color		= new Color(0.25f, 0.11f, 0.11f, 1);
			components.anchor 		= TextAnchor.MiddleCenter;
			components.maxChars 	= 10;
			components.MakePixelPerfect();
			
			txtMesh.transform.parent = go.transform;
			txtMesh.transform.localPosition = Vector3.zero;
			components.Commit();
		}else{
			var macom 				= go.GetComponentInChildren<tk2dTextMesh>();
			macom.viewCamera 		= ViewCamera;
			macom.text				= text + "/" + Mathf.CeilToInt(JournalAndMapManager.instance.TruePages.Count);
			macom.Commit();
		}
	}
	
	public void InstanceNumbers(int i){

		InstanceNumber(ref FirstNumber,  i.ToString());
		
		// The right counter shows i+1 only if that page exists; for i = 7 of 7 its text is
		// cleared.
		if(i+1 <= Mathf.CeilToInt(JournalAndMapManager.instance.TruePages.Count)){
			InstanceNumber(ref SecondNumber, (i+1).ToString());
		}else{
			var textChild = SecondNumber.GetComponentInChildren<tk2dTextMesh>();
			if(textChild != null){
				textChild.text = String.Empty;
				textChild.Commit();
			}
		}
	}
	
	public void EnablePageButton(GameObject page){
		var spriteChild 	= page.GetComponentInChildren<tk2dSprite>();
		
		if(spriteChild != null){
			// Shows the button sprite and enables its collider; DisablePageButton makes it
			// transparent and disables the collider.
			spriteChild.color = new Color(1,1,1,1);
			ColliderWorker.ActivateCollider(spriteChild.gameObject);
		}
	}
	
	
	public void DisablePageButton(GameObject page){
		var spriteChild 	= page.GetComponentInChildren<tk2dSprite>();
		
		if(spriteChild != null){
			spriteChild.color = new Color(1,1,1,0);
			ColliderWorker.UnActivateCollider(spriteChild.gameObject);
		}
	}

}
