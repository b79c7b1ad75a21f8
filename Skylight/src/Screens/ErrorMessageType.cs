/*
 * Names two error cases: damaged save data and a failed save.
 */
namespace Skylight.Screens
{
	enum ErrorMessageType
	{
		SaveDataDamaged,
		SaveFailed,
	}
}
