// Stand-in for the Facebook C# SDK, written for ITraveller: sign-in on local pages in
// ./FacebookStandIn. The login page links to the redirect page with a token (approve) or with
// an error (deny); TryParse reads only that redirect page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Facebook
{
    public class FacebookOAuthClient
    {
        public string ClientId { get; set; }

        /// <summary>Issues and records a new token, and returns the address of a page to approve or deny it.</summary>
        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            var account = Account.Load();
            var token = Guid.NewGuid().ToString("N");
            account.Tokens.Add(token);
            account.Save();
            File.WriteAllText(Account.RedirectPage, "<html><body><p>Sign-in finished; you may close this window.</p></body></html>");
            var redirect = new Uri(Account.RedirectPage).AbsoluteUri;
            object scope;
            parameters.TryGetValue("scope", out scope);
            var loginPage = Path.GetFullPath(Path.Combine(Account.Folder, "login.html"));
            File.WriteAllText(loginPage, "<html><body><p>ITraveller (" + ClientId + ") asks for: " + scope + "</p>"
                + "<p><a href=\"" + redirect + "?access_token=" + token + "\">Approve</a></p>"
                + "<p><a href=\"" + redirect + "?error=access_denied&amp;error_description=" + Uri.EscapeDataString("The user denied the request.") + "\">Deny</a></p>"
                + "</body></html>");
            return new Uri(loginPage);
        }
    }

    public class FacebookOAuthResult
    {
        public bool IsSuccess { get; private set; }
        public string AccessToken { get; private set; }
        public string ErrorDescription { get; private set; }

        public static bool TryParse(Uri uri, out FacebookOAuthResult result)
        {
            result = null;
            if (uri == null || !uri.IsFile || !string.Equals(Path.GetFullPath(uri.LocalPath), Account.RedirectPage, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var values = (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&')
                .Select(pair => pair.Split('=', 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
            if (values.ContainsKey("access_token"))
            {
                result = new FacebookOAuthResult { IsSuccess = true, AccessToken = values["access_token"] };
            }
            else if (values.ContainsKey("error"))
            {
                result = new FacebookOAuthResult { ErrorDescription = values.GetValueOrDefault("error_description", values["error"]) };
            }
            return result != null;
        }
    }
}
