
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
