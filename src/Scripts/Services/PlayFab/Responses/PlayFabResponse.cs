/*
 * Carries one call outcome: a success flag, the result data and any PlayFabError.
 */
using PlayFab;
using PlayFab.SharedModels;

namespace SiegeCastles
{
	public class PlayFabResponse<T>
	{
		public T Data;
		public PlayFabError Error;
		public bool Success;

		public PlayFabResponse(bool success, T data, PlayFabError error)
		{
			Success = success;
			Data = data;
			Error = error;
		}
	}
}
