/*
 * Base class for web helpers that appends the stored token secret and the device id to a URL as
 * query parameters, fetching the token again on each call.
 */
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.NET.Repositories;

namespace Caltalia.NET.WebHelpers
{
	public class BaseWebHelper
	{
		protected ITokenRepository _tokenRepository = null;
		protected IPlatformHelper _platformHelper = null;

		public BaseWebHelper(ITokenRepository tokenRepository, IPlatformHelper platformHelper)
		{
			_tokenRepository = tokenRepository;
			_platformHelper = platformHelper;
		}

		protected async Task<string> BuildUrl(string url)
		{
			var token = await _tokenRepository.FetchAsync();

			string retVal = url;

			// Uses '&' when the URL already has a query, so "x?a=1" becomes
			// "x?a=1&ffauth_secret=…", and '?' otherwise.
			if (retVal.Contains("?"))
			{
				retVal = retVal + "&ffauth_secret=" + token.Secret + "&ffauth_device_id=" + _platformHelper.DeviceId;
			}
			else
			{
				retVal = retVal + "?ffauth_secret=" + token.Secret + "&ffauth_device_id=" + _platformHelper.DeviceId;
			}

			return retVal;
		}
	}
}
