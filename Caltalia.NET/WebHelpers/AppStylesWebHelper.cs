/*
 * Fetches the school's branding through a GraphQL POST authenticated by the stored token secret
 * and the device id, and keeps the entries named with the configured prefix. FetchAsync returns
 * the colours plus the logo URL path and a local filename. FetchSchoolLogoImageAsync takes that
 * path, downloads the image and writes it under a filename derived by the same SchoolLogoFilename.
 * When given the same path, both agree on the file's name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
	public class AppStylesWebHelper : IAppStylesWebHelper
	{
		Settings.IAppSettings _appSettings = null;
		Core.Http.IHttpHelper _httpHelper = null;
		ITokenRepository _tokenRepository = null;
		IPlatformHelper _platformHelper = null;
		INamesAndIdentifiers _namesAndIdentifiers = null;
		IFileHelper _fileHelper = null;

		public AppStylesWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository, IFileHelper fileHelper, IPlatformHelper platformHelper, INamesAndIdentifiers namesAndIdentifiers)
		{
			_appSettings = appSettings;
			_httpHelper = httpHelper;
			_tokenRepository = tokenRepository;
			_fileHelper = fileHelper;
			_platformHelper = platformHelper;
			_namesAndIdentifiers = namesAndIdentifiers;
		}

		/// <summary>
		/// Keeps only the text after the last dot as the extension. For example, "img/logo.png"
		/// gives i = 9 and "schoollogo.png". With no dot, LastIndexOf returns -1, i becomes 0 and
		/// the result is "schoollogo.". Null or empty input returns null.
		/// </summary>
		string SchoolLogoFilename(string urlPath)
		{
			if(!string.IsNullOrEmpty(urlPath))
			{
				int i = urlPath.LastIndexOf('.')+1;
				string extension = "";
				if (i > 0)
				{
					extension = urlPath.Substring(i);
				}

				return "schoollogo." + extension;
			}

			return null;
		}

		public async Task<AppStylesDTO> FetchAsync()
		{
			var token = await _tokenRepository.FetchAsync();

			const string graphqlQuery = "{ app_styles { value, name, type, file } }";
			var parameters = new Dictionary<string, string>() { { "data", graphqlQuery } };
			
			// The query goes as the form field "data", and the credentials go in the URL's query
			// string.
			var appStylesResponse = await _httpHelper.Fetch<DTO.BrandingStylesDTO>(HttpMethod.Post, "https://" + _appSettings.BaseUrl + "/_api/1.0/graphql?ffauth_secret=" + token.Secret + "&ffauth_device_id=" + _platformHelper.DeviceId, null, parameters, null);

			// Any missing level or an empty style list returns null, so a DTO is produced only
			// when at least one style came back.
			if (appStylesResponse == null)
				return null;

			if (appStylesResponse.Data == null)
				return null;

			if (appStylesResponse.Data.AppStyles == null)
				return null;

			if (appStylesResponse.Data.AppStyles.Length == 0)
				return null;

			var appStyles = new AppStylesDTO();
			// Set as soon as the list is non-empty, even if no names below match the prefix.
			appStyles.BrandingEnabled = true;

			var namePrefix = _namesAndIdentifiers.AppStyleName;

			// Names must match exactly. If the list repeats a name, the later entry overwrites the
			// earlier one.
			foreach (var appStyle in appStylesResponse.Data.AppStyles)
			{
				if (appStyle.Name == namePrefix + "-colour-primary")
					appStyles.PrimaryColor = appStyle.Value;

				if (appStyle.Name == namePrefix + "-colour-secondary")
					appStyles.SecondaryColor = appStyle.Value;

				if (appStyle.Name == namePrefix + "-colour-schoolname")
					appStyles.SchoolNameColor = appStyle.Value;

				if (appStyle.Name == namePrefix + "-logo")
				{
					// An empty logo value becomes null, which also makes the derived filename
					// null.
					appStyles.SchoolLogoURL = appStyle.Value.Length > 0 ? appStyle.Value : null;
					appStyles.SchoolLogoFilename = SchoolLogoFilename(appStyles.SchoolLogoURL);
				}
			}

			return appStyles;
		}

		public async Task FetchSchoolLogoImageAsync(string urlPath)
		{
			var schoolLogoLocalPath = _fileHelper.CurrentLocalPathForFilePath(SchoolLogoFilename(urlPath));

			string uri = "https://" + _appSettings.BaseUrl + "/" + urlPath;
			var schoolLogoByteArray = await _httpHelper.FetchByteArray(HttpMethod.Get, uri);

			// Writes the downloaded bytes to the derived local path.
			_fileHelper.WriteAllBytes(schoolLogoLocalPath, schoolLogoByteArray);
		}
	}
}
