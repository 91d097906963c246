/*
 * Base for wrappers of byte-keyed elements. It turns off description extraction, places each
 * element in PersonaUniverse and records the element's key as the ByteKey characteristic.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Wiki;

public class UserElementWrapper<T> : ContractWrapper<T> where T : DatatableElementWithByteKey
{
	public override bool ExtractDescription => false;

	public override void SetContract(T element)
	{
		base.SetContract(element);
		UniverseName = "PersonaUniverse";
		base.Characteristics.Add("ByteKey", element.Key.ToString());
	}
}
