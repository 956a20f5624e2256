using MelneTia.Utils;

namespace MelneTia
{
    class EpicManager
    {
        void Initialize()
        {
           
        }

        


        public void Login()
        {

        }
        


    }
}
