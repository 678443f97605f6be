namespace FlasherErrors
{
	///Исключение, возникающие во время прошижки
	class LocalizedFlasherException : ZennoRix.Flashers.FlasherException
	{
	}
}
