/*
 * Holds the fields of a message as strings on a Unity component, with no behavior of its own;
 * every field starts empty rather than null.
 */
using UnityEngine;

public class FacebookMessage : MonoBehaviour 
{
	public string toId					= string.Empty;
	public string link 					= string.Empty;
	public string linkName 				= string.Empty;
	public string linkCaption 			= string.Empty;
	public string linkDescription 		= string.Empty;
	public string picture 				= string.Empty;
	public string mediaSource			= string.Empty;
	public string actionName 			= string.Empty;
	public string actionLink 			= string.Empty;
	public string reference			  	= string.Empty;
}
