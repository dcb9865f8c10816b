/*
 * Plain data holder pairing a title and icon source with a Type.
 */
using System;

namespace dalvadex.Elements
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }
    }
}
