/*
 * Declares WrapperFactory, a parameterless delegate returning an IJsonWrapper.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory ();
}
