/*
 * Persistent singleton that holds the localized texts and drives the main menu. Awake keeps one
 * instance across scene loads. Start places the cursor on the first option and loads the "ES"
 * texts through CargarTextos. That method deserializes six XML resources named
 * "Textos/<kind>_<language>" into list wrappers. Update reads the menu inputs each frame, and only
 * in the scene "Menu Principal" runs MainMenu. MainMenu moves the selection with wrap-around,
 * glides the cursor, swaps fonts, and starts the transition or quits. It loads SampleScene once
 * the transition animation has played through.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameMaster : MonoBehaviour
{
    /// <summary>
    /// Order matters: index 0 starts the game and index 3 quits.
    /// </summary>
    [SerializeField] GameObject[] opcionesMenuPrincipal;
    /// <summary>
    /// Index 0 is the font for unselected options and index 1 is the font for the selected one.
    /// </summary>
    [SerializeField] TMP_FontAsset[] fuentes;
    [SerializeField] GameObject cursor;
    /// <summary>
    /// Units per second the cursor glides toward the selected option.
    /// </summary>
    [SerializeField] float cursorSpeed;
    [SerializeField] GameObject panel;

    // variables de los controles
    int indice;
    /// <summary>
    /// These flags are true only on the frame a button goes down and are refreshed at the start of
    /// every Update.
    /// </summary>
    bool up;
    bool down;
    bool left;
    bool right;
    bool submit;
    bool cancel;

    #region Listas de XML
    /// <summary>
    /// XmlRoot, XmlArray and XmlArrayItem names must match the resource's elements, e.g.
    /// todasLasZonas &gt; zonas &gt; unaZona &gt; nombreDeLaZona.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("todasLasZonas")]
    public class ListaDeZonas
    {
        [System.Xml.Serialization.XmlArray("zonas")]
        [System.Xml.Serialization.XmlArrayItem("unaZona")]
        public List<TodasLasZonas> lista;

        /// <summary>
        /// Resources.Load returns null if no such asset exists, so reading _xml.text throws.
        /// Malformed XML makes Deserialize throw.
        /// </summary>
        public static ListaDeZonas Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/zonas_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeZonas));

            StringReader reader = new StringReader(_xml.text);
            // The as cast yields null rather than throwing if the result is not this type.
            ListaDeZonas todasLasZonas = serializer.Deserialize(reader) as ListaDeZonas;

            reader.Close();
            return todasLasZonas;
        }
    }

    [System.Xml.Serialization.XmlRoot("todosLosMenus")]
    public class ListaDeMenus
    {
        [System.Xml.Serialization.XmlArray("menus")]
        [System.Xml.Serialization.XmlArrayItem("unMenu")]
        public List<TodosLosMenus> lista;

        public static ListaDeMenus Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/menus_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeMenus));

            StringReader reader = new StringReader(_xml.text);
            ListaDeMenus todosLosMenus = serializer.Deserialize(reader) as ListaDeMenus;

            reader.Close();
            return todosLosMenus;
        }
    }

    [System.Xml.Serialization.XmlRoot("todosLosTutoriales")]
    public class ListaDeTuroriales
    {
        [System.Xml.Serialization.XmlArray("tutoriales")]
        [System.Xml.Serialization.XmlArrayItem("unTutorial")]
        public List<TodosLosTutoriales> lista;

        public static ListaDeTuroriales Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/tutoriales_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeTuroriales));

            StringReader reader = new StringReader(_xml.text);
            ListaDeTuroriales todosLosTutoriales = serializer.Deserialize(reader) as ListaDeTuroriales;

            reader.Close();
            return todosLosTutoriales;
        }
    }

    [System.Xml.Serialization.XmlRoot("todasLasHabilidades")]
    public class ListaDeHabilidades
    {
        [System.Xml.Serialization.XmlArray("habilidades")]
        [System.Xml.Serialization.XmlArrayItem("unaHabilidad")]
        public List<TodosLasHabilidades> lista;

        public static ListaDeHabilidades Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/habilidades_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeHabilidades));

            StringReader reader = new StringReader(_xml.text);
            ListaDeHabilidades todasLasHabilidades = serializer.Deserialize(reader) as ListaDeHabilidades;

            reader.Close();
            return todasLasHabilidades;
        }
    }

    [System.Xml.Serialization.XmlRoot("todosLosDialogos")]
    public class ListaDeDialogos
    {
        [System.Xml.Serialization.XmlArray("dialogos")]
        [System.Xml.Serialization.XmlArrayItem("unDialogo")]
        public List<TodosLosDialogos> lista;

        public static ListaDeDialogos Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/dialogos_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeDialogos));

            StringReader reader = new StringReader(_xml.text);
            ListaDeDialogos todosLosDialogos = serializer.Deserialize(reader) as ListaDeDialogos;

            reader.Close();
            return todosLosDialogos;
        }
    }

    [System.Xml.Serialization.XmlRoot("todosLosNombres")]
    public class ListaDeNombres
    {
        [System.Xml.Serialization.XmlArray("nombres")]
        [System.Xml.Serialization.XmlArrayItem("unNombre")]
        public List<TodosLosNombres> lista;

        public static ListaDeNombres Load(string language)
        {
            TextAsset _xml = Resources.Load<TextAsset>("Textos/nombres_" + language);
            XmlSerializer serializer = new XmlSerializer(typeof(ListaDeNombres));

            StringReader reader = new StringReader(_xml.text);
            ListaDeNombres todosLosNombres = serializer.Deserialize(reader) as ListaDeNombres;

            reader.Close();
            return todosLosNombres;
        }
    }
    #endregion

    #region Clases de propiedades en XML
    public class TodasLasZonas
    {
        [System.Xml.Serialization.XmlElement("nombreDeLaZona")]
        public string nombreDeLaZona;
    }

    public class TodosLosMenus
    {
        [System.Xml.Serialization.XmlElement("textoDelMenu")]
        public string textoDelMenu;
    }

    public class TodosLosTutoriales
    {
        [System.Xml.Serialization.XmlElement("textoDelTutorial")]
        public string textoDelTutorial;
    }

    public class TodosLasHabilidades
    {
        [System.Xml.Serialization.XmlElement("textoDeHabilidad")]
        public string textoDeHabilidad;
    }

    /// <summary>
    /// Each unDialogo element pairs a line of text with the locutor who speaks it.
    /// </summary>
    public class TodosLosDialogos
    {
        [System.Xml.Serialization.XmlElement("textoDelDialogo")]
        public string textoDelDialogo;

        [System.Xml.Serialization.XmlElement("locutor")]
        public string locutor;
    }

    public class TodosLosNombres
    {
        [System.Xml.Serialization.XmlElement("nombre")]
        public string nombre;
    }
    #endregion

    /// <summary>
    /// Static so other scripts reach the single surviving GameMaster.
    /// </summary>
    public static GameMaster instancia;

    /// <summary>
    /// Range limits the inspector slider to 0 to 0.05.
    /// </summary>
    [Range(0, 0.05f)] public float velocidadDeDialogos;

    public string idioma;
    public ListaDeZonas zonas;
    public ListaDeMenus menus;
    public ListaDeTuroriales tutoriales;
    public ListaDeDialogos dialogos;
    public ListaDeNombres nombres;
    public ListaDeHabilidades habilidades;

    /// <summary>
    /// Reset to 0 whenever texts are reloaded in a new language.
    /// </summary>
    public int indiceDialogo;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // The first instance is kept. Any later copy, such as the one in a reloaded menu scene, is
        // destroyed, and hands its scene's menu objects to the kept one, whose own went with the
        // scene it came from.
        if (instancia == null)
        {
            instancia = this;
        }
        else if (instancia != this)
        {
            instancia.opcionesMenuPrincipal = opcionesMenuPrincipal;
            instancia.cursor = cursor;
            instancia.panel = panel;
            Destroy(gameObject);
        }

        // Keeps the surviving object, and so the loaded texts, alive through
        // SceneManager.LoadScene.
        DontDestroyOnLoad(this);
    }

    public void CargarTextos(string nuevoIdioma)
    {
        // idioma is set first because each Load reads it. If a later file fails to load, the lists
        // loaded before it have already been replaced.
        idioma = nuevoIdioma;
        zonas = ListaDeZonas.Load(idioma);
        menus = ListaDeMenus.Load(idioma);
        tutoriales = ListaDeTuroriales.Load(idioma);
        dialogos = ListaDeDialogos.Load(idioma);
        nombres = ListaDeNombres.Load(idioma);
        habilidades = ListaDeHabilidades.Load(idioma);
        indiceDialogo = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
        indice = 0;
        // The first placement snaps the cursor into place. Later moves glide.
        cursor.transform.position = opcionesMenuPrincipal[indice].transform.position;
        // Calling CargarTextos again with another language code swaps all six lists at once.
        CargarTextos("ES");
    }

    // Update is called once per frame
    void Update()
    {
        // Either the named button or the Dpad helper counts as a press.
        up = Input.GetButtonDown("Menu Up") || Axis.Dpad.Up();
        down = Input.GetButtonDown("Menu Down") || Axis.Dpad.Down();
        left = Input.GetButtonDown("Menu Left") || Axis.Dpad.Left();
        right = Input.GetButtonDown("Menu Right") || Axis.Dpad.Right();
        submit = Input.GetButtonDown("Submit");
        cancel = Input.GetButtonDown("Cancel");


        // logica de los menus

        if (SceneManager.GetActiveScene().name == "Menu Principal")
        {
            MainMenu();
        }
        else
        {
            Cursor.visible = true;
        }
    }

    void MainMenu() 
    {
        Animator animator = panel.GetComponent<Animator>();

        // Up and down on the same frame cancel out.
        if (down)
        {
            indice++;
        }

        if (up)
        {
            indice--;
        }

        // Wrap-around with a snap: with 4 options, down from 3 gives 4, which resets to 0, and up
        // from 0 gives -1, which becomes 3. The cursor jumps instead of gliding across the list.
        if (indice > opcionesMenuPrincipal.Length - 1)
        {
            indice = 0;
            cursor.transform.position = opcionesMenuPrincipal[indice].transform.position;
        }

        if (indice < 0)
        {
            indice = opcionesMenuPrincipal.Length - 1;
            cursor.transform.position = opcionesMenuPrincipal[indice].transform.position;
        }

        // Moves at most cursorSpeed * deltaTime per frame, so the cursor eases toward the selected
        // option.
        cursor.transform.position = Vector3.MoveTowards(cursor.transform.position, opcionesMenuPrincipal[indice].transform.position, cursorSpeed * Time.deltaTime);

        for (int i = 0; i < opcionesMenuPrincipal.Length; i++)
        {
            if (i == indice)
            {
                opcionesMenuPrincipal[i].GetComponent<TextMeshProUGUI>().font = fuentes[1];
            }
            else
            {
                opcionesMenuPrincipal[i].GetComponent<TextMeshProUGUI>().font = fuentes[0];
            }
        }

        if (submit)
        {
            // Only options 0 and 3 act on Submit. Any other index ignores it.
            if (indice == 0)
            {
                animator.Play("TransicionMenu 2");
            }

            if (indice == 3)
            {
                Application.Quit();
            }

        }

        // normalizedTime reaching 1 means the transition state has played once through, and only
        // then does the scene change.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("TransicionMenu 2")) 
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) 
            {
                SceneManager.LoadScene("SampleScene");
            }
        }
    }
}
