/*
 * Runs one player's turn-based controls on a graph of viewpoint nodes: keyboard selection among
 * adjacent nodes, a bomb row for the attacker, a stay row, and a computer opponent in
 * single-player and debug games. InitNodes must run first. It builds Nodes (and AIDefenderNodes in
 * single-player) keyed by each viewpoint's NodeScript num, finds the starting node and sets
 * nodesInitialized, which gates all per-frame work in Update. Each frame, Update refreshes the
 * button panel and then, by game type, calls SelectNode for a human or AIActions for the computer.
 * Both paths send network messages, action then departure, separated by blocking random delays.
 * Turns are paced by the players' moved flags. Once TurnState reports a winner, Update shows the
 * result once and hands shutdown to a GameEnder.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerScriptNoMouse : MonoBehaviour
{

    /// <summary>
    /// Menu buttons in row order: adjacent-node rows first, then Bomb (attacker only), then Stay.
    /// The array must hold at least two more buttons than any node's adjacency count for an
    /// attacker, and one more for a defender, or UpdatePanel indexes past its end.
    /// </summary>
    public Button[] b;
    /// <summary>
    /// Slot i pairs with adjacentNodes[i] once LineStuff has set its endpoints, whatever order the
    /// tag search returned the lines in.
    /// </summary>
    public GameObject[] lines;
    public Image GUIArrow;
    /// <summary>
    /// Each viewpoint sits at the slot given by its NodeScript num, so nums must run from zero to
    /// count minus one without gaps or repeats.
    /// </summary>
    public GameObject[] Nodes;
    /// <summary>
    /// Filled by AIDefenderInitNodes with defender or attacker viewpoints to match the
    /// single-player opponent's role.
    /// </summary>
    public GameObject[] AIDefenderNodes;

    /// <summary>
    /// Index into Nodes of the local player's viewpoint; GoToNode updates it as soon as a move is
    /// sent.
    /// </summary>
    public int nodeIndex;
    public int aiNodeIndex;
    /// <summary>
    /// Set last in InitNodes; until then Update skips the panel and turn logic, which all read
    /// Nodes and nodeIndex.
    /// </summary>
    public bool nodesInitialized;
    private Player player;
    private Player aiPlayer;

    public Camera mycam;

    /// <summary>
    /// Menu row under the arrow: 0 to currNodeAdjSize-1 are adjacent nodes, then the bomb row for
    /// an attacker, then stay.
    /// </summary>
    private int selected;
    /// <summary>
    /// Cached adjacency count of Nodes[nodeIndex]. It must be refreshed whenever nodeIndex changes,
    /// as GoToNode and AIActions do, because the panel and the selection bounds are built from it.
    /// </summary>
    private int currNodeAdjSize;

    private KeyCode mykeyUP;
    private KeyCode mykeyDOWN;
    private KeyCode mykeySELECT;

    public bool iMoved;
    public GameObject targetNode;
    public GameObject aiTargetNode;
    public Text helpText;
    public Text helpText2;

    public bool attacking;
    public GameObject bombPrefab;

    private GameSessionClient sessionClient;
    /// <summary>
    /// Shared by both delay overloads, each of which resets it before timing.
    /// </summary>
    private System.Diagnostics.Stopwatch timer;
    // Made once, when a winner is known; it marks the end of the game as begun.
    private GameEnder gameEnder;


    // Use this for initialization
    void Start()
    {
        helpText.text = string.Empty;
        mykeyUP = KeyCode.UpArrow;
        mykeyDOWN = KeyCode.DownArrow;
        mykeySELECT = KeyCode.Space;
        // The scene must contain an object named GameSessionClient when Start runs, or this line
        // throws.
        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        timer = new System.Diagnostics.Stopwatch();
    }

    // Update is called once per frame
    void Update()
    {
        if (nodesInitialized) 
        {
            // Refreshed every frame, even while the other side's turn is pending, so labels and
            // attacker population counts track the current node.
            UpdatePanel();
            // Turn logic runs only while no winner exists. The end-of-game block below runs once
            // one does.
            if (TurnState.winner == null)
            {
                // SINGLEPLAYER runs the human's input and the computer's move in the same frame.
                // Each returns at once while its own side's moved flag is set, so the two sides
                // act independently within a turn.
                switch (sessionClient.currentGameType)
                {
                    case GameType.DEBUG:
                        debugModeActions();
                        break;
                    case GameType.SINGLEPLAYER:
                        singlePlayerModeAttackerActions();
                        singlePlayerModeDefenderActions();
                        break;
                    case GameType.MULTIPLAYER:
                        // Both branches reach SelectNode, which adapts its rows to
                        // player.Attacker.
                        if (player.Attacker)
                        {
                            multiplayerModeAttackerActions();
                        }
                        else
                        {
                            multiplayerModeDefenderActions();
                        }
                        break;
                }
            }

        }

        // The end of the game runs once; the game ender marks it as done.
        if (TurnState.winner != null && gameEnder == null)
        {
            // Hide UI
            b[0].gameObject.transform.parent.gameObject.SetActive(false);
            GUIArrow.gameObject.SetActive(false);

            // A reference comparison with the local Player decides which text and score changes
            // apply.
            if (TurnState.winner == player)
            {
                helpText.color = Color.green;
                if (player.Attacker)
                {
                    helpText.text = "VICTORY! Congratulations on crushing " + player.Enemy.DisplayName + ", " + player.DisplayName + ".";
                }
                else
                {
                    helpText.text = "VICTORY! You caught " + player.Enemy.DisplayName + " and saved the day!";
                }
                // Both counters rise by exactly one per win, because this block cannot run again
                // once gameEnder is set.
                sessionClient.playerHighScore++;
                MainMenu.highScore++;
            }
            else
            {
                // The defeat text is chosen by the enemy's role, while the name shown is the
                // winner's.
                if (player.Enemy.Attacker)
                {
                    helpText.text = "DEFEAT! " + TurnState.winner.DisplayName + " set off the bomb before you could catch them.";
                }
                else
                {
                    helpText.text = "DEFEAT! " + TurnState.winner.DisplayName + " has caught you. ";
                }
            }

            // endGame runs terminateGame once after 2 seconds, on the main thread, as its engine calls need.
            gameEnder = new GameEnder(sessionClient);
            // Invoke finds endGame by its string name, so renaming the method stops the game from
            // ending without any compile error.
            Invoke("endGame", 2f);
        }
    }

    private void endGame()
    {
        // Passes null because GameEnder.terminateGame ignores its parameter.
        gameEnder.terminateGame(null);
    }

    /** These methods interpret the game type and handle the relevant control logic. **/
    private void singlePlayerModeAttackerActions()
    {
        SelectNode();
    }

    /// <summary>
    /// The computer here plays player.Enemy, not the local side.
    /// </summary>
    private void singlePlayerModeDefenderActions()
    {
        AIActions(false);
    }

    private void multiplayerModeAttackerActions()
    {
        SelectNode();
    }

    private void multiplayerModeDefenderActions()
    {
        SelectNode();
    }

    // Commands the AI Attacker.
    private void AIAttackerActionsDebugMode(int newNodeIndex)
    {
        // In debug mode the local player is the AI attacker.
        int attackerNodeIndex = player.currentLoc.GetComponent<NodeCounter>().index;

        // Bombing starts only when the chosen next node equals the current one and that node's
        // population is above zero. For example, current 4, chosen 4 and totalnum 3 starts it;
        // chosen 5, or totalnum 0, leaves the move to AIDefaultActionsDebugMode.
        if (!player.bombing)
        {
            Debug.Log("ATTACKER CURRENT LOCATION IS " + attackerNodeIndex + " going to " + newNodeIndex);
            // Population is read from the NodeCounter on the viewpoint's parent location object.
            int targetPopulation = Nodes[newNodeIndex].transform.parent.GetComponent<NodeCounter>().totalnum;
            if (attackerNodeIndex == newNodeIndex && targetPopulation > 0)
            {
                Debug.Log("AI IS BOMBING NOW");
                player.bombing = true;
                createBomb(true, attackerNodeIndex); //bomb should be there
            }
        }

        // Also runs on the starting turn, so the first BOMB messages go out in the same call that
        // set bombing. On later turns newNodeIndex is -1 and only this block runs.
        if (player.bombing)
        {
            // Marking moved makes AIActions return early on later frames; nothing in this class
            // clears it.
            player.moved = true;
            helpText2.text = "Setting up bomb now. " + TurnState.countdown + " more turns to success.";

            // Messages go out as action, departure, arrival, with a blocking random delay between
            // each.
            sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "BOMB", attackerNodeIndex));
            delay();
            sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), attackerNodeIndex, "BOMB"));
            delay();
            sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerArrivalMessage(Assets.Scripts.Network.Messages.PlayerArrivalMessage.BuildPopulation()));
        }
    }

    // Commands the AI Defender.
    private void AIDefaultActionsDebugMode(int newNodeIndex)
    {
        Debug.Log("AI debug trying to do stuff");
        targetNode = Assets.Scripts.Player.Position.NodeForIndex(player.Attacker, newNodeIndex);
        Vector3 targetVector = Assets.Scripts.Player.Position.RandomPointOnNode(player.agent, targetNode);

        sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "MOVE", newNodeIndex, targetVector));
        delay();
        sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), newNodeIndex, "MOVE"));
        // nodeIndex changes only after both messages are sent; AIActions refreshes currNodeAdjSize
        // at its end.
        nodeIndex = newNodeIndex;
        player.moved = true;
    }

    // Commands the AI Attacker.
    private void AIAttackerActions(int newNodeIndex)
    {
        // The opponent's position comes from its current location's NodeCounter index, not from
        // aiNodeIndex.
        int attackerNodeIndex = player.Enemy.currentLoc.GetComponent<NodeCounter>().index;

        if (!player.Enemy.bombing)
        {
            // Population is taken from the parent of Nodes[newNodeIndex], the local player's
            // viewpoint array, at the index the AI chose.
            int targetPopulation = Nodes[newNodeIndex].transform.parent.GetComponent<NodeCounter>().totalnum;
            Debug.Log("ATTACKER CURRENT LOCATION IS " + attackerNodeIndex + " going to " + newNodeIndex);
            if (attackerNodeIndex == newNodeIndex && targetPopulation > 0)
            {
                player.Enemy.bombing = true;
                // The bomb is hidden, unlike the debug-mode one, while the BOMB messages still go
                // out.
                createBomb(false, attackerNodeIndex); //bomb should be there
            }
        }

        if (player.Enemy.bombing)
        {
            player.Enemy.moved = true;
            // These AI messages carry sessionClient.EnemyID and the opponent's transform position
            // instead of the local player's id.
            sessionClient.Send(Assets.Scripts.Network.Messages.ActionMessage.sendAiActionMessage(sessionClient.EnemyID, "BOMB", attackerNodeIndex, player.Enemy.transform.position));
            delay();
            sessionClient.Send(Assets.Scripts.Network.Messages.PlayerDepartureMessage.sendAiDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), attackerNodeIndex, "BOMB"));
            delay();
            sessionClient.Send(Assets.Scripts.Network.Messages.PlayerArrivalMessage.sendAiArrivalMessage(Assets.Scripts.Network.Messages.PlayerArrivalMessage.BuildPopulation()));
        }

    }

    // Commands the AI Defender.
    private void AIDefaultActions(int newNodeIndex)
    {
        Debug.Log("AI trying to do stuff" + player.Enemy.name);
        // The AI's side picks the node's attacker or defender child for the AI move.
        aiTargetNode = Assets.Scripts.Player.Position.NodeForIndex(player.Enemy.Attacker, newNodeIndex);
        Vector3 targetVector = Assets.Scripts.Player.Position.RandomPointOnNode(player.Enemy.agent, aiTargetNode);
        sessionClient.Send(Assets.Scripts.Network.Messages.ActionMessage.sendAiActionMessage(sessionClient.EnemyID, "MOVE", newNodeIndex, targetVector));
        delay();
        sessionClient.Send(Assets.Scripts.Network.Messages.PlayerDepartureMessage.sendAiDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), newNodeIndex, "MOVE"));
        // aiNodeIndex becomes AIBehavior.AILocIndex on the next call to AIActions.
        aiNodeIndex = newNodeIndex;
        player.Enemy.moved = true; 
    }


/**
 * Controls movement and execution of AI for the turn. 
 **/
    private void AIActions(bool debugMode)
    {
        /* This determines if it is the "enemy" (i.e. the human player) that the AI needs to target with its moves.
           Typically in debug mode, both players are AI-controlled, so it will be the same AI that attacks itself out of turn..
         */
        bool isTargetingMyself = debugMode? player.moved : player.Enemy.moved;

        if (isTargetingMyself)
        {
            if (debugMode)
            {
                helpText.text = "Waiting for " + player.Enemy.DisplayName + " to finish their move...";
            }
            return;
        }
        else 
        {
            if (debugMode)
            {
                helpText.text = string.Empty;
            }
        }

        // In debug mode the AI plays the local side; else it plays the enemy, from its own node.
        AIBehavior.AILocIndex = debugMode ? nodeIndex : aiNodeIndex;
        AIBehavior.Nodes = debugMode ? Nodes : AIDefenderNodes;
        // Stays -1 for an attacker that is already bombing. The attacker methods read it only
        // while bombing is false, so Nodes is never indexed with -1.
        int newNodeIndex = -1;

        if (debugMode) //we're in debug mode
        {
            // Equivalent to "not an attacker that is bombing": a defender, or an attacker still
            // free to move, picks a next node.
            if (player.Attacker && !player.bombing || !player.Attacker)
            {
                newNodeIndex = AIBehavior.getNextNode(player.Attacker);
            }

            if (player.Attacker) //Player 1 is Attacker, so it is Player ONE controlling the AI in this debug mode section
            {
                AIAttackerActionsDebugMode(newNodeIndex);
            }

            // Re-read after the attacker step, which may have just set bombing, so an attacker
            // that starts a bomb this turn sends no MOVE.
            if ((player.Attacker && !player.bombing) || !player.Attacker)
            {
                AIDefaultActionsDebugMode(newNodeIndex);
            }
        }
        else
        {
            // Same rule for the opponent: only a bombing attacker skips picking a node.
            if (player.Enemy.Attacker && !player.Enemy.bombing || !player.Enemy.Attacker)
            {
                newNodeIndex = AIBehavior.getNextNode(player.Enemy.Attacker);
            }

            if (player.Enemy.Attacker)
            {
                AIAttackerActions(newNodeIndex);
            }

            // Checked after AIAttackerActions, so a bomb started in this call replaces the move.
            if ((player.Enemy.Attacker && !player.Enemy.bombing) || !player.Enemy.Attacker)
            {
                AIDefaultActions(newNodeIndex);
            }
        }
        // Refreshes the local adjacency count, which the debug-mode move may have changed by
        // moving nodeIndex.
        currNodeAdjSize = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count;
    }
 
    private void debugModeActions()
    {
        // In debug games a local Player can be AI-controlled; such a player runs AIActions(true)
        // on its own side instead of reading keys.
        if (!player.isAIControlled)
        {
            SelectNode();
        }
        else
        {
            AIActions(true);
        }
    }

    /// <summary>
    /// Closes the session, spins 50 ms on the calling thread, then loads the Login scene. Update's
    /// end-of-game path goes through GameEnder instead.
    /// </summary>
    public void terminateGame(UnityEngine.Object stateInfo)
    {
        sessionClient.Close();
        delay(50);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
    }


    /// <summary>
    /// Requires player to be set, because it matches the viewpoint whose parent is
    /// player.Enemy.currentLoc; InitNodes assigns player before calling this.
    /// </summary>
    public void AIDefenderInitNodes(bool isAiDefender)
    {
        if (isAiDefender)
        {
            Debug.Log("AI is defender AI is defender AI is defender AI is defender ");
            GameObject[] tempNodes;
            tempNodes = GameObject.FindGameObjectsWithTag("ViewpointDefender");
            AIDefenderNodes = new GameObject[tempNodes.Length];
            for (int i = 0; i < tempNodes.Length; i++)
            {
                // A duplicate num overwrites an earlier viewpoint and leaves another slot null.
                AIDefenderNodes[tempNodes[i].GetComponent<NodeScript>().num] = tempNodes[i];
                if (tempNodes[i].transform.parent.gameObject == player.Enemy.currentLoc)
                {
                    Debug.Log("nodeIndex: " + tempNodes[i].GetComponent<NodeScript>().num);
                    aiNodeIndex = tempNodes[i].GetComponent<NodeScript>().num;
                }
            }
        }
        else
        {
            GameObject[] tempNodes;
            // When the AI is the attacker it gets attacker viewpoints, still stored in
            // AIDefenderNodes.
            tempNodes = GameObject.FindGameObjectsWithTag("ViewpointAttacker");
            AIDefenderNodes = new GameObject[tempNodes.Length];
            for (int i = 0; i < tempNodes.Length; i++)
            {
                AIDefenderNodes[tempNodes[i].GetComponent<NodeScript>().num] = tempNodes[i];
                if ((tempNodes[i].transform.parent.gameObject == player.Enemy.currentLoc))
                {
                    Debug.Log("nodeIndex: " + tempNodes[i].GetComponent<NodeScript>().num);
                    aiNodeIndex = tempNodes[i].GetComponent<NodeScript>().num;
                }
            }
        }
    }


    public void InitNodes()
    {
        // The scene must contain a LocalGameInfo object; its isDefender sets the local role.
        bool isDefender = GameObject.Find("LocalGameInfo").GetComponent<LocalGameInfo>().isDefender;
        Debug.Log("P1 Defender:" + isDefender);
        // player must be assigned here, before AIDefenderInitNodes reads player.Enemy.
        player = mycam.GetComponent<Orbit>().player.GetComponent<Player>();

        // either set up the AI's defender or attacker
        if (sessionClient.currentGameType == GameType.SINGLEPLAYER)
        {
            // The AI takes the role opposite the local player: a local attacker gets an AI
            // defender, and a local defender gets an AI attacker.
            AIDefenderInitNodes(!isDefender);
        }

        // find viewpoints for our role
        if (!isDefender)
        {
            GameObject[] tempNodes;
            tempNodes = GameObject.FindGameObjectsWithTag("ViewpointAttacker");
            Nodes = new GameObject[tempNodes.Length];
            for (int i = 0; i < tempNodes.Length; i++)
            {
                Nodes[tempNodes[i].GetComponent<NodeScript>().num] = tempNodes[i];

                // Matches the viewpoint whose parent is the player's current location; if none
                // matches, nodeIndex keeps its previous value.
                if ((tempNodes[i].transform.parent.gameObject == player.currentLoc))
                {
                    Debug.Log("nodeIndex: " + tempNodes[i].GetComponent<NodeScript>().num);
                    nodeIndex = tempNodes[i].GetComponent<NodeScript>().num;
                }
            }
        }
        else
        {
            GameObject[] tempNodes;
            tempNodes = GameObject.FindGameObjectsWithTag("ViewpointDefender");
            Nodes = new GameObject[tempNodes.Length];
            for (int i = 0; i < tempNodes.Length; i++)
            {
                Nodes[tempNodes[i].GetComponent<NodeScript>().num] = tempNodes[i];
                if ((tempNodes[i].transform.parent.gameObject == player.currentLoc))
                {
                    Debug.Log("nodeIndex: " + tempNodes[i].GetComponent<NodeScript>().num);
                    nodeIndex = tempNodes[i].GetComponent<NodeScript>().num;
                }
            }
        }

        //make them all invis..
        for (int i = 0; i < Nodes.Length; i++)
        {
            // Every viewpoint starts hidden; only the current node and the selected adjacent node
            // are shown again below.
            Nodes[i].GetComponent<MeshRenderer>().enabled = false;
        }

        //make all lines invisible -- only show adjacents nodes as the use plays
        lines = GameObject.FindGameObjectsWithTag("Line");
        // Whatever this loop leaves on, LineStuff below turns every line off except
        // lines[selected], so only the first adjacent link ends up drawn.
        for (int i = lines.Length - 1; i >= 0; i--)
        {
            if (i != nodeIndex)
            {
                lines[i].GetComponent<LineRenderer>().enabled = false;
            }
        }

        // selected and currNodeAdjSize must be set before LineStuff and UpdatePanel, which index
        // lines and b with them.
        selected = 0;
        UpdateSelection();
        currNodeAdjSize = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count;
        LineStuff();


        //Make current node and targetnode visible
        Nodes[nodeIndex].GetComponent<MeshRenderer>().enabled = true;
        // Shows the first adjacent node to match selected = 0. Outline colour 1 marks the current
        // node, and a move sets it back to 0 on the node left behind.
        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<MeshRenderer>().enabled = true;
        Nodes[nodeIndex].GetComponent<cakeslice.Outline>().color = 1;

        UpdatePanel();
        nodesInitialized = true;
    }

    /// <summary>
    /// The bomb is placed at Nodes[locationIndex], so the index must be valid for Nodes even when
    /// the bomber is the AI. If EventManager or CrowdSpawner is missing from the scene, the
    /// matching field is set to null.
    /// </summary>
    private void createBomb(bool visible, int locationIndex) //true = visible false = invisible
    {
        //Use the bomb prefab and place it at the bomber's node, hiding it when requested
        GameObject bomb = Instantiate(bombPrefab, Nodes[locationIndex].transform.position, Quaternion.identity);
        bomb.GetComponent<BombScript>().eventMan = GameObject.Find("EventManager");
        bomb.GetComponent<BombScript>().crowdSpawn = GameObject.Find("CrowdSpawner");
        if (!visible)
        {
            bomb.GetComponent<BombScript>().makeBombInvisible();
        }
    }

    private void SelectNode() // fills out the GUI UpdatePanel() and lets the player select which node they want to iterate to
    {

        // Read once at entry; the arrow and the select-key check use this snapshot for the whole
        // frame.
        bool isWalking = player.walking;
        
        // moved is the turn lock: no input is read while it stays set.
        if (player.moved)
        {
            helpText.text = "Waiting for " + player.Enemy.DisplayName + " to finish their move...";
            return;
        }
        else
        {
            helpText.text = string.Empty;
        }

        // While a bomb is being set up, each turn is spent automatically: moved is set and the
        // BOMB messages are resent. Key handling still runs for the rest of this frame.
        if (player.bombing)
        {
            player.moved = true;
            helpText2.text = "Setting up bomb now. " + TurnState.countdown + " more turns to success.";
            int attackerNodeIndex = player.currentLoc.GetComponent<NodeCounter>().index;
            Debug.Log("sent bomb message");
            sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "BOMB", attackerNodeIndex));
            delay();
            sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), attackerNodeIndex, "BOMB"));
            delay();
            sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerArrivalMessage(Assets.Scripts.Network.Messages.PlayerArrivalMessage.BuildPopulation()));
            delay();
        }

        GUIArrow.gameObject.SetActive(!isWalking); //if player is walking we don't need to select a node.

        // Last menu row. For example, 3 adjacent nodes give 4 for an attacker (rows 0–2 nodes, 3
        // bomb, 4 stay) and 3 for a defender (rows 0–2 nodes, 3 stay).
        int selectedMax = currNodeAdjSize + 1 - (player.Attacker ? 0 : 1);

        // Bomb and stay rows have no node mesh or line, so only node rows need hiding before the
        // selection moves.
        bool isSelectedOnANode = (selected < currNodeAdjSize);
        if (Input.GetKeyDown(mykeyUP))
        {
            if (isSelectedOnANode) //make the line and the thing we were selecting invisible temporarily
            {
                Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<MeshRenderer>().enabled = false;
                lines[selected].GetComponent<LineRenderer>().enabled = false;
            }
            // Up moves toward row 0 and wraps to the stay row; for example, an attacker on row 0
            // with 3 adjacent nodes goes to row 4.
            selected--;
            if (selected < 0)
            {
                selected = selectedMax; // <-- +1 for 'self' moving option, or bomb option if they are an attacker
            }
            UpdateSelection();

            // When the new row is a node, only its node and line are shown. On the bomb or stay
            // rows everything stays hidden, since the previous row was already hidden above.
            int a = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count - 1;
            if (selected < currNodeAdjSize)
            {
                for (; a >= 0; a--)
                {
                    if (a == selected)
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[a].GetComponent<MeshRenderer>().enabled = true;
                        lines[a].GetComponent<LineRenderer>().enabled = true;
                    }
                    else
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[a].GetComponent<MeshRenderer>().enabled = false;
                        lines[a].GetComponent<LineRenderer>().enabled = false;
                    }

                }
            }


        }
        if (Input.GetKeyDown(mykeyDOWN))
        {
            if (isSelectedOnANode)
            {
                Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<MeshRenderer>().enabled = false;
                lines[selected].GetComponent<LineRenderer>().enabled = false;
            }
            // Down wraps from the last row back to 0.
            selected++;
            if (selected > selectedMax)
            {
                selected = 0;
            }
            UpdateSelection();
            // just get the node we're presently on
            int a = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count - 1;
            if (selected < currNodeAdjSize)
            {
                for (; a >= 0; a--)
                {
                    if (a == selected)
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[a].GetComponent<MeshRenderer>().enabled = true;
                        lines[a].GetComponent<LineRenderer>().enabled = true;
                    }
                    else
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[a].GetComponent<MeshRenderer>().enabled = false;
                        lines[a].GetComponent<LineRenderer>().enabled = false;
                    }
                }
            }

        }



        // Up and down still move the arrow while walking, but no choice can be confirmed until
        // walking ends.
        if (isWalking)
        {
            return;
        }

        if (Input.GetKeyDown(mykeySELECT))
        {
            iMoved = true;

            // Continuing the example: an attacker with 3 adjacent nodes bombs on row 3 and stays
            // on row 4. A defender stays on row 3 and never bombs, because selectedMax-1 = 2 is a
            // node row that fails the attacker check.
            bool attackerBombingOption = (selected == selectedMax - 1 && player.Attacker);
            bool isStayingAtCurrentNode = (selected == selectedMax);
            if (isStayingAtCurrentNode)
            {
                StayAtCurrentNode();
                ResetSelected();
            }
            else if (attackerBombingOption)
            {               
                // The bomb goes at the current viewpoint. The action message carries nodeIndex,
                // while the departure uses the location's NodeCounter index.
                targetNode = Assets.Scripts.Player.Position.NodeForIndex(player.Attacker, nodeIndex);
                GameObject bomb = Instantiate(bombPrefab, Nodes[nodeIndex].transform.position, Quaternion.identity);
                bomb.GetComponent<BombScript>().eventMan = GameObject.Find("EventManager");
                bomb.GetComponent<BombScript>().crowdSpawn = GameObject.Find("CrowdSpawner");
                attacking = true;
                helpText2.text = "Setting up bomb now. " + TurnState.countdown + " more turns to success.";

                // The selection resets before sending, so the arrow is back on the first row while
                // the delays block.
                ResetSelected();
                sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "BOMB", nodeIndex));
                delay();
                int attackerNodeIndex = player.currentLoc.GetComponent<NodeCounter>().index;
                sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), attackerNodeIndex, "BOMB"));
                Debug.Log("sent bomb message");
                delay();
                sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerArrivalMessage(Assets.Scripts.Network.Messages.PlayerArrivalMessage.BuildPopulation()));
            }
            else
            {
                // These visual changes must come before GoToNode, because they use the old
                // nodeIndex and selected, both of which the move replaces.
                Nodes[nodeIndex].GetComponent<MeshRenderer>().enabled = false;
                Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<MeshRenderer>().enabled = true;
                // The outline colour moves from the node being left (0) to the chosen node (1).
                Nodes[nodeIndex].GetComponent<cakeslice.Outline>().color = 0;
                Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<cakeslice.Outline>().color = 1;
                lines[selected].GetComponent<LineRenderer>().enabled = false;
                GoToNode();
                UpdatePanel();
                ResetSelected();
                LineStuff();
                // Uses the new node's adjacency list with selected now 0, so only its first
                // adjacent node and line end up shown.
                int pendingIndex = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count - 1;
                for (; pendingIndex >= 0; pendingIndex--)
                {
                    if (pendingIndex == selected)
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[pendingIndex].GetComponent<MeshRenderer>().enabled = true;
                        lines[pendingIndex].GetComponent<LineRenderer>().enabled = true;
                    }
                    else
                    {
                        Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[pendingIndex].GetComponent<MeshRenderer>().enabled = false;
                        lines[pendingIndex].GetComponent<LineRenderer>().enabled = false;
                    }
                }
            }
            // Runs after every confirmed choice, including bomb and stay, so the panel matches the
            // final state.
            UpdatePanel();
        }
    }

    /*
     * Updates the GUI that determines where the player goes.
     * 
     */
    private void UpdatePanel()
    {
        // Labels are rebuilt from scratch on each call: all buttons are hidden, the first
        // currNodeAdjSize buttons get "Go To" labels, and the extra rows follow.
        List<GameObject> adjacentNodes = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes;
        int position = 0; //<-- looping thru
        System.Array.ForEach(b, button => button.gameObject.SetActive(false));
        foreach (Button button in b)
        {
            if (position < currNodeAdjSize)
            {
                Text buttonText = button.GetComponentInChildren<Text>();
                buttonText.text = "Go To " + GetNodeName(adjacentNodes[position]);
                if (player.Attacker)
                {
                    // Attackers also see each destination's population, for example "Go To X
                    // (12)".
                    buttonText.text += " (" + adjacentNodes[position].transform.parent.GetComponent<NodeCounter>().totalnum + ")";
                }
                button.gameObject.SetActive(true);
            }
            position++;
        }

        // The extra rows sit right after the node rows, matching selectedMax in SelectNode: for an
        // attacker, bomb is at currNodeAdjSize and stay one after; for a defender, stay is at
        // currNodeAdjSize.
        if (player.Attacker)
        {
            //Attacker buttons
            b[currNodeAdjSize].GetComponentInChildren<Text>().text = "Bomb " + GetNodeName(Nodes[nodeIndex]);
            b[currNodeAdjSize + 1].GetComponentInChildren<Text>().text = "Stay";

            b[currNodeAdjSize].gameObject.SetActive(true);
            b[currNodeAdjSize + 1].gameObject.SetActive(true);
        }
        else
        {
            // Defender buttons
            b[currNodeAdjSize].GetComponentInChildren<Text>().text = "Stay";
            b[currNodeAdjSize].gameObject.SetActive(true);
        }
    }

    private string GetNodeName(GameObject node)
    {
        // Viewpoints are children of location objects, so the label is the location's name.
        return node.transform.parent.name;
    }

    /*
     * Execute a move to the selected node.
     */
    private void GoToNode()
    {
        // The destination index is the chosen viewpoint's own NodeScript num, which is also its
        // slot in Nodes.
        int newNodeIndex = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[selected].GetComponent<NodeScript>().num;
        targetNode = Assets.Scripts.Player.Position.NodeForIndex(player.Attacker, newNodeIndex);
        Vector3 targetVector = Assets.Scripts.Player.Position.RandomPointOnNode(player.agent, targetNode);

        sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "MOVE", newNodeIndex, targetVector));
        delay();

        sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), newNodeIndex, "MOVE"));
        // nodeIndex is switched only after the messages are sent; callers read the new value as
        // soon as this returns.
        nodeIndex = newNodeIndex;
        currNodeAdjSize = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count;
    }

    private void StayAtCurrentNode()
    {
        targetNode = Assets.Scripts.Player.Position.NodeForIndex(player.Attacker, nodeIndex);
        Vector3 targetVector = Assets.Scripts.Player.Position.RandomPointOnNode(player.agent, targetNode);

        // STAY still sends a fresh random point on the current node, and its two messages go back
        // to back with no delay.
        sessionClient.Send(new Assets.Scripts.Network.Messages.ActionMessage(Player.MyPlayerId, "STAY", nodeIndex, targetVector));
        sessionClient.Send(new Assets.Scripts.Network.Messages.PlayerDepartureMessage(Assets.Scripts.Network.Messages.PlayerDepartureMessage.BuildPopulation(), nodeIndex, "STAY"));
    }

    /*
     * Enables / disables the current lines between nodes
     * 
     */
    private void LineStuff()
    {
        int a = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes.Count - 1;


        for (int z = lines.Length - 1; z > a; z--)
        {
            lines[z].GetComponent<LineRenderer>().enabled = false;
        }
        for (; a >= 0; a--)
        {
            lines[a].GetComponent<LinePosScript>().endpos = Nodes[nodeIndex].GetComponent<NodeScript>().adjacentNodes[a].transform;
            lines[a].GetComponent<LinePosScript>().startpos = Nodes[nodeIndex].transform;
            lines[a].GetComponent<LineRenderer>().enabled = false;
        }
        // Both callers reset selected to 0 first, so the first adjacent link is the one shown.
        lines[selected].GetComponent<LineRenderer>().enabled = true;
    }

    // Ie, set the selection back to the first option (array position 0)
    private void ResetSelected()
    {
        // UpdateSelection must follow any change to selected, or the arrow stays on the old
        // button.
        selected = 0;
        UpdateSelection();
    }

    private void UpdateSelection() // moves the GUI arrow next to the selected button
    {
        RectTransform buttonRect = b[selected].GetComponent<RectTransform>();
        // The scaled size is sizeDelta times lossyScale; for example, 200×40 at scale 0.5 gives
        // 100×20.
        Vector3 scale = new Vector2(buttonRect.sizeDelta.x * buttonRect.lossyScale.x, buttonRect.sizeDelta.y * buttonRect.lossyScale.y);
        // The arrow is offset half that size left and down from the button's position. A button at
        // (300, 200) puts it at (250, 190), which is the lower-left corner when the pivot is
        // centred.
        GUIArrow.transform.position = new Vector3(buttonRect.position.x - (scale.x / 2), buttonRect.position.y - (scale.y / 2), buttonRect.position.z);
    }

    // 100 milliseconds seems to be a safe minimum for this
    private void delay()
    {
        // Integer Random.Range excludes its upper bound, so the wait is 100 to 499 ms.
        long delayTime = UnityEngine.Random.Range(100, 500);
        timer.Reset();
        timer.Start();
        // Busy-waits on the calling thread; called from Update, it holds the whole frame for that
        // time.
        while (timer.ElapsedMilliseconds < delayTime)
        ;
        timer.Stop();
    }

    private void delay(int millis)
    {
        timer.Reset();
        timer.Start();
        // Same spin wait with a fixed length; terminateGame passes 50 ms.
        while (timer.ElapsedMilliseconds < millis)
        ;
        timer.Stop();
    }
}

/// <summary>
/// Holds the session client so the end of the game can run later through Invoke; Update treats an
/// existing instance as the end having begun.
/// </summary>
class GameEnder
{
    GameSessionClient sessionClient;

    public GameEnder(GameSessionClient client)
    {
        sessionClient = client;
    }
    public void terminateGame(System.Object stateInfo)
    {
        // Closes the session, destroys the client component and its object, resets TurnState and
        // then loads LoginUP.
        sessionClient.Close();
        // Object.Destroy takes effect at the end of the frame, so the Find below can still return
        // the same object.
        Object.Destroy(sessionClient);
        GameObject sessionObject = GameObject.Find("GameSessionClient");
        if (sessionObject != null)
        {
            Object.Destroy(sessionObject);
        }
        // TurnState is static, so its values outlive the scene load unless they are reset here.
        TurnState.reset();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoginUP");
    }
}
