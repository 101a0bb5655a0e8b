// Stand-in for the NFS-e integrator's generic helpers (namespace Funcoes).
using System.IO;

namespace Funcoes
{
    public static class FunGenericas
    {
        // Retira CR e LF do texto.
        public static string retiraQuebraLinha(string texto)
        {
            return texto.Replace("\r", "").Replace("\n", "");
        }

        // Verdadeiro só quando parametros/<cpfCnpj>.ini da pasta de trabalho traz NumeroNotaPrefeitura=S.
        public static bool CarregaParamNumeroNotaPrefeitura(string cpfCnpj)
        {
            string arquivo = Path.Combine("parametros", cpfCnpj + ".ini");
            if (!File.Exists(arquivo)) return false;
            foreach (string linha in File.ReadAllLines(arquivo))
            {
                if (linha.Trim() == "NumeroNotaPrefeitura=S") return true;
            }
            return false;
        }

        // Número da NFS-e do provedor sem zeros à esquerda: "000042" dá "42".
        public static string retornaNumeroNfse(string numero)
        {
            return long.Parse(numero).ToString();
        }
    }
}
