/*
 * Copies a HelpItemModel's header and content strings into the two tagged UILabels of one help
 * entry.
 */
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class HelpItem : MonoBehaviour 
{
    [RagTag("Header")]
    private UILabel header;

    [RagTag("Content")]
    private UILabel content;
	
    /// <summary>
    /// Each call replaces both label texts outright.
    /// </summary>
    public void Configure(HelpItemModel helpModel)
    {
        header.text = helpModel.header;
        content.text = helpModel.content;
    }
}

public class HelpItemModel
{
    public string header;
    public string content;
}
