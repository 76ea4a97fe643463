namespace Tallerel.Utils
{
    public static class Url
    {
        /// <summary>
        /// Combine the two url segments ensuring they are concatenated together 
        /// with a single forward slash ('/') between them.
        /// </summary>
        /// <param name="uri1">First part of the URL to combine.</param>
        /// <param name="uri2">Second part of the URL to combine.</param>
        /// <returns>Two segments joined with one (only one) slash.</returns>
        public static string Combine(string uri1, string uri2)
        {
            // An empty part returns the other one unchanged, slashes included, so Combine("",
            // "/a") is "/a". Null parts throw.
            if (uri1.Length == 0)
            {
                return uri2;
            }

            if (uri2.Length == 0)
            {
                return uri1;
            }

            uri1 = uri1.TrimEnd('/');
            uri2 = uri2.TrimStart('/');

            return string.Format("{0}/{1}", uri1, uri2);
        }

        /// <summary>
        /// Combine the three url segments ensuring they are concatenated together 
        /// with a single forward slash ('/') between them.
        /// </summary>
        /// <param name="uri1">First part of the URL to combine.</param>
        /// <param name="uri2">Second part of the URL to combine.</param>
        /// <param name="uri3">Third part of the URL to combine.</param>
        /// <returns>Three segments joined with one (only one) slash.</returns>
        public static string Combine(string uri1, string uri2, string uri3)
        {
            // An empty middle part is skipped, so Combine("a", "", "b") gives "a/b".
            return Combine(Combine(uri1, uri2), uri3);
        }

        /// <summary>
        /// Combine the four url segments ensuring they are concatenated together 
        /// with a single forward slash ('/') between them.
        /// </summary>
        /// <param name="uri1">First part of the URL to combine.</param>
        /// <param name="uri2">Second part of the URL to combine.</param>
        /// <param name="uri3">Third part of the URL to combine.</param>
        /// <param name="uri4">Fourth part of the URL to combine.</param>
        /// <returns>Four segments joined with one (only one) slash.</returns>
        public static string Combine(string uri1, string uri2, string uri3, string uri4)
        {
            // Each pair is joined first. So Combine("a/", "", "", "/b") joins "a/" with "/b" and
            // gives "a/b".
            return Combine(Combine(uri1, uri2), Combine(uri3, uri4));
        }
    }
}
