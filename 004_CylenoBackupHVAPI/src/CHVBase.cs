namespace Cyleno.Backup.HVAPI
{
    /// <summary>
    /// Base for wrapped entities. Ref and Info stay null until a derived class calls Init.
    /// </summary>
    public class CHVBase
    {
        private CHVRef _Ref;
        private CHVBaseInfo _Info;

        protected CHVBase()
        {

        }

        protected void Init(CHVRef hvref, CHVBaseInfo info)
        {
            _Ref = hvref;
            _Info = info;

        }

        public CHVRef Ref
        {
            get
            {
                return _Ref;
            }
        }

        public CHVBaseInfo Info
        {
            get
            {
                return _Info;
            }
        }
    }
}
