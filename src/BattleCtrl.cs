/*
 * Runs one round of a column-shooting number-merge game: a grid of blocks drifts down each frame
 * while the player drags to pick a column and releases to fire a random power-of-two block into
 * the lowest-index free cell of that column. After the shot tween lands, the block is queued and
 * MergeBoard drains the queue one block at a time; each match runs PlayMergeAnim, then ShiftBoard
 * closes the gaps, re-queues moved blocks and calls MergeBoard again. curGameState gates Update:
 * input is read only in WaittingInput, and play stays in ProcessingInput until the queue empties.
 * Shots and merges nudge the board back up, and when the block nearest the bullet line sinks too
 * far the round ends with a one-time continue offer, then the game-over dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleCtrl : MonoBehaviour
{
    private const bool IsShowTutHand = false;
    private const bool IsEnableContinueDialog = true;

    /// <summary>
    /// Returned by lookups when a touch, cell or block is not on the grid; row -1 is also the first
    /// placeholder row above row 0.
    /// </summary>
    private const int InvalidCol = -1;

    private const int InvalidRow = -1;

    private const int ColNum = 5;

    /// <summary>
    /// Row 0 sits at the top of the board and higher row indices lie lower on screen, toward the
    /// bullet line.
    /// </summary>
    private const int MaxRowNum = 20;

    private const int PlaceholderRowNum = 7; //20 - 13

    private const float BoardWidth = 12.2f;

    /// <summary>
    /// Five columns of 2.44 span exactly the 12.2 board width, so column centres run from -4.88 to
    /// 4.88.
    /// </summary>
    private const float BlockWidth = 2.44f;

    private const float BlockScale = 1.0f;

    private const int GameContinueThresholdRowNumToCheckRemove = 4;

    /// <summary>
    /// Continue clears this many consecutive rows ending at the highest occupied row index.
    /// </summary>
    private const int GameContinueRowNumToRemove = 4;

    private const float BoardLocalYStart = 8.45f;

    /// <summary>
    /// Cap on the board's world y during move-up animations, and the y that Continue resets it to.
    /// </summary>
    private const float BoardMoveUpMaxY = 1.35f;

    private const float BulletY = -9.33f;

    /// <summary>
    /// Game over fires once the lowest block's centre y minus one full block width is within this
    /// distance above the bullet line.
    /// </summary>
    private const float OffsetYToCheckGameOver = 0.8f;

    private const float DelayTimeBetweenShootEndAndMerge = 0f;

    private const float BlockMergeDuration = 0.15f;

    private const float BlockShiftDuration = 0.15f;

    private const float BlockScaleRate = 1.3f;

    private const float BlockScaleDuration = 0.1f;

    private const float BoardMoveUpDistanceAfterShoot = 0.3f;

    private const float BoardMoveUpDurationAfterShoot = 0.15f;

    private const float BoardMoveUpDistanceAfterMerge = 0.3f;

    private const float BoardMoveUpDurationAfterMerge = 0.2f;

    private const float PointAnimOffsetStart = 2f;

    private const float PointAnimOffsetEnd = 3f;

    private const float PointAnimDuration = 0.75f;

    /// <summary>
    /// Each congratulations raises shootSpeed by 15 up to this cap, so from 40 it goes to 55, then
    /// 70.
    /// </summary>
    private const float ShootMaxSpeed = 70f;

    private const float ShootIncrementalSpeed = 15f;

    private const float BoardMoveDownCongrats1Speed = 0.38f;

    private const float BoardMoveDownCongrats2Speed = 0.46f;

    /// <summary>
    /// Score range over which merges ramp the drift speed from the milestone-1 to the milestone-2
    /// speed; a stored record at or above ScoreMilestone2 starts the round at the faster one.
    /// </summary>
    private const int ScoreMilestone1 = 2500;

    private const int ScoreMilestone2 = 5000;

    private const float BoardMoveDownMilestone1Speed = 0.30f;

    private const float BoardMoveDownMilestone2Speed = 0.33f;

    /// <summary>
    /// Set in Awake so dialogs can call back into the round, as MenuCongratsCtrl does to return to
    /// waiting-to-start.
    /// </summary>
    public static BattleCtrl Instance { get; private set;}

    public Transform boardTrans;

    public Text scoreTxt;

    public Text recordTxt;

    public Text waittingStartTxt;

    public GameObject pauseDialog;

    public MenuGameOverCtrl gameOverDialog;

    public GameObject continueDialog;

    public MenuCongratsCtrl congratsDialog;
    
    /// <summary>
    /// World units per second, used to time the shot tween.
    /// </summary>
    private float shootSpeed = 40f;

    private float boardMoveDownSpeed;

    /// <summary>
    /// Saved by OnClickPause and restored by ClosePauseDialog.
    /// </summary>
    private GameSate prevGameState;

    private GameSate curGameState;

	/// <summary>
	/// Cell grid indexed [row, col]; null marks an empty cell. A shot block is entered here as soon
	/// as it is fired, before its tween lands.
	/// </summary>
	private BlockCtrl[,] board = new BlockCtrl[MaxRowNum, ColNum];

    /// <summary>
    /// A block may be queued more than once, and entries that have since left the board are skipped
    /// by MergeBoard.
    /// </summary>
    private Queue<BlockCtrl> blocksNeedCheckMerge = new Queue<BlockCtrl>();

    /// <summary>
    /// Move-up animation state read by MoveBoardUp; while it runs, the downward drift and input
    /// handling are suspended.
    /// </summary>
    private bool isPlayingMoveUpAnim;

    private float moveUpDuration;

    private float moveUpPlayedTime;

    private float moveUpStart;

    private float moveUpEnd;

    private GameObject curBullet;

    /// <summary>
    /// Placeholder at row -1, column 0; IsGameOver measures from it while the board has no blocks.
    /// </summary>
    private Transform highestPlaceholder;

    private int scoreVal;

    /// <summary>
    /// Tile value last celebrated; a merged value of at least twice this triggers congratulations,
    /// so the first comes at 2048.
    /// </summary>
    private int congratsThreshold = 1024;

    /// <summary>
    /// The first congratulations sets the drift speed to 0.38, any later one to 0.46.
    /// </summary>
    private int congratsNum;

    /// <summary>
    /// Allows one continue per round; once set, the next game over goes straight to the game-over
    /// dialog.
    /// </summary>
    private bool didUseContinue;

    /// <summary>
    /// Keeps the bullet following the pointer across frames between press and release.
    /// </summary>
    private bool isMouseDown;

    /// <summary>
    /// Raised by a merge and consumed when the merge queue drains, so the dialog appears only after
    /// the whole chain settles.
    /// </summary>
    private bool hasCongrats;

    private GameObject tutHand;

    void Awake() {
        Instance = this;
    }

	void Start()
	{
        var recordVal = Setting.GetRecord();

        // Players whose record already reached 5000 start at the milestone-2 drift speed.
        if (recordVal >= ScoreMilestone2)
        {
            boardMoveDownSpeed = BoardMoveDownMilestone2Speed;
        }
        else
        {
            boardMoveDownSpeed = BoardMoveDownMilestone1Speed;
        }
        

        scoreTxt.text = scoreVal.ToString();        
        recordTxt.text = recordVal.ToString();        

        SetupWaittingStartTxtAnim();

        // highestPlaceholder is set here; IsGameOver falls back to it while the board is empty.
        GenPlaceholders();
        GenBullet();

        Setting.IncreasePlayCount();

        // Banner visibility depends on the play count, which already includes this round.
        if (Setting.IsEnoughPlayToShowAds()) {
            AdCtrl.Instance.ShowBanner();   
        } else {
            AdCtrl.Instance.HideBanner();
        }

        if (!AdCtrl.Instance.IsRewardedVideoAvaiable()) {
            AdCtrl.Instance.LoadRewarded();
        }
	}

	void Update() {
        CheckAndShowTutHand();

        // Checked before the pause and start gates and only while awaiting input, so a sinking
        // board never ends the round in the middle of a merge chain.
        if (curGameState == GameSate.WaittingInput && IsGameOver()) {
            Debug.Log("GameOver");
            curGameState = GameSate.GameOver;
            StopMoveBoardUp();
            // The first game over offers a continue; after one has been used, the game-over dialog
            // opens directly.
            if (!didUseContinue) {
                ShowContinueDialog();
            } else {
                ShowGameOverDialog(true);
            }
            return;
        }

        if (curGameState == GameSate.Pause || curGameState == GameSate.GameOver) {
            return;
        }

        // A click outside UI starts play and falls through in the same frame, so that press also
        // counts as the first touch below.
        if (curGameState == GameSate.WaittingStart) {
            if (Input.GetMouseButtonDown(0) && !ActionUtil.IsPointerOverUIObject()) {
                ToWaittingInputMode();
            } else {
                return;
            }
        }

        // While a move-up animation runs it replaces the downward drift, and input is ignored for
        // that frame.
        if (isPlayingMoveUpAnim) {
            MoveBoardUp();
            return;
        }

        MoveBoardDown();

        // Press or hold moves the bullet to the column under the pointer; release fires into that
        // column and locks input until merging ends.
        if (curGameState == GameSate.WaittingInput && !ActionUtil.IsPointerOverUIObject()) {
            if (Input.GetMouseButtonDown(0) || isMouseDown) {
                isMouseDown = true;
                UpdateBulletPos(GetColByTouchPos());
            }

            if (Input.GetMouseButtonUp(0)) {
                isMouseDown = false;
                curGameState = GameSate.ProcessingInput;
                ShootToCol(GetColByTouchPos());
            }
        }
    }

    private void CheckAndShowTutHand() {
    }

    #region Board Handl
    /// <summary>
    /// Drift speed is in world units per second, e.g. 0.30 moves the board 0.3 down each second.
    /// </summary>
    private void MoveBoardDown() {
        boardTrans.position = new Vector2(
            boardTrans.position.x,
            boardTrans.position.y - Time.deltaTime * boardMoveDownSpeed);
    }

    /// <summary>
    /// Lerps world y from moveUpStart to moveUpEnd over moveUpDuration, never above
    /// BoardMoveUpMaxY; Mathf.Lerp clamps its fraction, so the last frame lands on the end value.
    /// </summary>
    private void MoveBoardUp() {
        moveUpPlayedTime += Time.deltaTime;
        var updateY = Mathf.Lerp(moveUpStart, moveUpEnd, moveUpPlayedTime / moveUpDuration);
        if (updateY > BoardMoveUpMaxY) {
            updateY = BoardMoveUpMaxY;
        }
        boardTrans.position = new Vector2(boardTrans.position.x, updateY);

        if (moveUpPlayedTime >= moveUpDuration) {
            isPlayingMoveUpAnim = false;
        }
    }

    private void StopMoveBoardUp() {
        isPlayingMoveUpAnim = false;
    }

    /// <summary>
    /// Pushes stack: a call during a running move-up extends its target instead of starting from
    /// the current y, e.g. at y 0.1 heading to 0.3, a merge push of 0.3 retargets to 0.6 over a
    /// fresh 0.2 s starting from 0.1.
    /// </summary>
    private void SetMoveBoardUp(float distance, float duration) {
        if (isPlayingMoveUpAnim) {
            moveUpEnd = moveUpEnd + distance;
        } else {
            moveUpEnd = boardTrans.position.y + distance;
        }
        
        isPlayingMoveUpAnim = true;

        moveUpStart = boardTrans.position.y;
        moveUpDuration = duration;
        moveUpPlayedTime = 0f;
    }
    #endregion 

    #region ShootToBoard
    /// <summary>
    /// A pointer outside the five columns leaves the bullet where it was.
    /// </summary>
    private void UpdateBulletPos(int col) {
        if (col == InvalidCol) {
            return;
        }

        curBullet.transform.position = new Vector2(GetBlockX(col), BulletY);
    }

    private void ShootToCol(int col) {
        // Releasing outside the columns fires nothing; with the queue empty, MergeBoard just
        // returns the state to WaittingInput.
        if (col == InvalidCol) {
            MergeBoard();
            return;
        } 

        // Lowest free row index in the column, i.e. the cell directly under the column's last
        // block.
        var targetRow = GetHighestEmptyRowInCol(col);
        board[targetRow, col] = curBullet.GetComponent<BlockCtrl>();
        board[targetRow, col].SetSortingLayerAfterShooting();

        curBullet.transform.position = new Vector2(GetBlockX(col), BulletY);
        // Reparenting with world position kept lets the flight tween run in board-local space, so
        // the target cell stays right while the board drifts.
        curBullet.transform.SetParent(boardTrans, true);

        // Flight time is distance over shootSpeed, e.g. 20 units at 40 per second takes 0.5 s.
        var duration = Vector2.Distance(curBullet.transform.localPosition, GetBlockPos(targetRow, col)) / shootSpeed;
        curBullet.transform.DOLocalMove(GetBlockPos(targetRow, col), duration).OnComplete(() => {
            AudioCtrl.Instance.PlayEffect(AudioCtrl.Instance.shoot, -1);
            SetMoveBoardUp(BoardMoveUpDistanceAfterShoot, BoardMoveUpDurationAfterShoot);
            DOTween.Sequence()
                .AppendInterval(DelayTimeBetweenShootEndAndMerge)
                .OnComplete(() => {
                    blocksNeedCheckMerge.Enqueue(board[targetRow, col]);
                    MergeBoard();
                });
        });

        // The next bullet appears at once, while this one is still flying.
        GenBullet();
    }
    #endregion

    #region Merge
    /// <summary>
    /// Handles one queued block per call and ends each path by calling itself or by starting an
    /// animation whose completion does, so the queue drains through a chain of calls.
    /// </summary>
    private void MergeBoard() {
        if (blocksNeedCheckMerge.Count <= 0) {
            if (hasCongrats) {
                hasCongrats = false;
                congratsNum ++;

                // Read before the speed changes, so it is false once the drift is already at 0.46.
                var needSpeedUp = boardMoveDownSpeed < BoardMoveDownCongrats2Speed;
                boardMoveDownSpeed = congratsNum <= 1 ? BoardMoveDownCongrats1Speed : BoardMoveDownCongrats2Speed;
                shootSpeed = Mathf.Min(ShootMaxSpeed, shootSpeed + ShootIncrementalSpeed);

                curGameState = GameSate.Pause;
                congratsDialog.Show(congratsThreshold, needSpeedUp);
            } else {
                curGameState = GameSate.WaittingInput;
            }
            return;
        }

        var block = blocksNeedCheckMerge.Dequeue();
        // Blocks released by an earlier merge can still be queued; null entries and blocks no
        // longer found on the grid are skipped.
        if (block == null) {
            MergeBoard();
            return;
        }

        var coor = GetCoorByBlock(block);
        var curRow = coor.row;
        var curCol = coor.col;
        if (curRow == InvalidRow || curCol == InvalidCol) {
            Debug.Log("Invalid row/col in merge");
            MergeBoard();
            return;
        }

        var curNum = board[curRow, curCol].curNumber;

        List<BlockCoor> sameBlockCoors = new List<BlockCoor>();
        var hasSideMatch = false;

        // Side and lower (row+1) neighbours with the same number are absorbed into the current
        // block.
        if (curCol > 0 && board[curRow, curCol - 1] != null && board[curRow, curCol - 1].curNumber == curNum) {
            hasSideMatch = true;
            sameBlockCoors.Add(new BlockCoor(curRow, curCol - 1));
        }

        if (curCol < ColNum - 1 && board[curRow, curCol + 1] != null && board[curRow, curCol + 1].curNumber == curNum) {
            hasSideMatch = true;
            sameBlockCoors.Add(new BlockCoor(curRow, curCol + 1));
        }

        if (curRow < MaxRowNum - 1 && board[curRow + 1, curCol] != null && board[curRow + 1, curCol].curNumber == curNum) {
            sameBlockCoors.Add(new BlockCoor(curRow + 1, curCol));
        }

        // An upper (row-1) match without a side match reverses the merge: the upper block survives
        // and the current cell is emptied, e.g. a 4 shot under a 4 turns the upper one into 8.
        // With a side match, the upper block is absorbed like the rest.
        if (curRow > 0 && board[curRow - 1, curCol] != null && board[curRow - 1, curCol].curNumber == curNum) {
            if (hasSideMatch) {
                sameBlockCoors.Add(new BlockCoor(curRow - 1, curCol));
            } else {
                sameBlockCoors.Add(new BlockCoor(curRow, curCol));
                block = board[curRow - 1, curCol];
            }
        }

        var hasMatch = sameBlockCoors.Count > 0;
        if (hasMatch) {
            PlayMergeAnim(block, sameBlockCoors);
        } else {
            MergeBoard();
        }
    }

    private void PlayMergeAnim(BlockCtrl block, List<BlockCoor> sameBlockCoors) {
        var seq = DOTween.Sequence();

        for (int i = 0, iLen = sameBlockCoors.Count; i < iLen; i++) {
            var row = sameBlockCoors[i].row;
            var col = sameBlockCoors[i].col;

            var movedBlock = board[row, col];
            seq.Join(movedBlock.transform.DOLocalMove(block.transform.localPosition, BlockMergeDuration).OnComplete(() => {
                PoolCtrl.Instance.ReleaseObject(movedBlock.gameObject);
                board[row, col] = null;
            }));
        }

        seq.AppendCallback(() => {
            // Each absorbed block doubles the value: a 4 joined by two neighbours becomes 4 x 2^2
            // = 16.
            var newNumber = block.curNumber * (int)Mathf.Pow(2, sameBlockCoors.Count);

            scoreVal += newNumber;
            block.SetNumber(newNumber);
            scoreTxt.text = scoreVal.ToString();
            // The record is saved as soon as the score passes it, not at game over.
            if (scoreVal > Setting.GetRecord()) {
                Setting.SetRecord(scoreVal);
                recordTxt.text = scoreVal.ToString();
            }

            // The threshold jumps to the reached value, e.g. from 1024 a 2048 tile celebrates and
            // the next needs 4096.
            if (newNumber >= congratsThreshold * 2) {
                hasCongrats = true;
                congratsThreshold = newNumber;
            }

            // Ramps the drift with score; the clamped fraction keeps it at 0.30 below 2500, gives
            // 0.315 at 3750 and 0.33 from 5000 on, and congratulations speeds above 0.33 skip
            // this.
            if (boardMoveDownSpeed < BoardMoveDownMilestone2Speed)  {
                boardMoveDownSpeed = Mathf.Lerp(BoardMoveDownMilestone1Speed,
                    BoardMoveDownMilestone2Speed,
                    (scoreVal - ScoreMilestone1) / (float)(ScoreMilestone2 - ScoreMilestone1));
            }

            // The grown block is re-queued so a chain can continue with its new number.
            blocksNeedCheckMerge.Enqueue(block);

            DOTween.Sequence()
                .Append(block.transform.DOScale(BlockScaleRate, BlockScaleDuration))
                .AppendCallback(() => {
                    AudioCtrl.Instance.PlayEffect(AudioCtrl.Instance.merge, -1);
                })
                .Append(block.transform.DOScale(BlockScale, BlockScaleDuration))
                .OnComplete(() => {
                    // ShiftBoard, and through it the next MergeBoard call, waits for the pop
                    // animation to finish.
                    ShiftBoard(sameBlockCoors);
                });

            // Coordinates are read while the block is still in its cell, before ShiftBoard moves
            // it.
            ShowPointAnim(GetCoorByBlock(block), newNumber);
 
            SetMoveBoardUp(BoardMoveUpDistanceAfterMerge, BoardMoveUpDurationAfterMerge);
        });
    }

    /// <summary>
    /// The score popup starts 2 units below the cell centre and sinks to 3 below over 0.75 s before
    /// going back to the pool.
    /// </summary>
    private void ShowPointAnim(BlockCoor coor, int number) {
        var point = PoolCtrl.Instance.GetObject(EntityType.Point);
        point.transform.parent = boardTrans;
        point.transform.localScale = new Vector2(1, 1);
        point.transform.localPosition = GetBlockPos(coor.row, coor.col) - new Vector2(0, PointAnimOffsetStart);

        point.GetComponent<NumberCtrl>().SetValue("+" + number);

        DOTween.Sequence()
            .Append(point.transform.DOLocalMoveY(GetBlockY(coor.row) - PointAnimOffsetEnd, PointAnimDuration))
            .AppendCallback(() => {
                PoolCtrl.Instance.ReleaseObject(point);
            });
    }

    /// <summary>
    /// Closes gaps left by absorbed blocks: every block at a higher row index in a vacated cell's
    /// column slides toward row 0 and is re-queued, since it now has new neighbours.
    /// </summary>
    private void ShiftBoard(List<BlockCoor> blockCoors) {
        var seq = DOTween.Sequence();
        for (int i = 0, iLen = blockCoors.Count; i < iLen; i++) {
            var curRow = blockCoors[i].row;
            var curCol = blockCoors[i].col;
            for (int j = curRow + 1; j < MaxRowNum; j++) {
                if (board[j, curCol] != null) {
                    blocksNeedCheckMerge.Enqueue(board[j, curCol]);
                    // A block under two emptied cells of its column rises two rows.
                    var emptiedAbove = blockCoors.Count(c => c.col == curCol && c.row < j);
                    seq.Join(board[j, curCol].transform.DOLocalMoveY(board[j, curCol].transform.localPosition.y + BlockWidth * emptiedAbove, BlockShiftDuration));
                }
            }
        }

        // Grid entries move only after all slide tweens finish, one pass per vacated cell in list
        // order; MergeBoard lists row+1 before row-1 in a column, the order that closes a two-cell
        // gap without overwriting a block.
        seq.AppendCallback(() => {
            for (int i = 0, iLen = blockCoors.Count; i < iLen; i++) {
                var curRow = blockCoors[i].row;
                var curCol = blockCoors[i].col;
                for (int j = curRow + 1; j < MaxRowNum; j++) {
                    board[j - 1, curCol] = board[j, curCol];
                    board[j, curCol] = null;
                }
            }

            MergeBoard();
        });
    }
    #endregion

    #region Gen Func
    private void GenBullet() {
        curBullet = PoolCtrl.Instance.GetObject(EntityType.Block);
        curBullet.transform.parent = null;
        curBullet.transform.localPosition = new Vector2(0, BulletY);
        curBullet.transform.localScale = new Vector2(1, 1);

        // Random.Range with ints excludes its upper bound, so the bullet value is 2^1 to 2^6, i.e.
        // 2 to 64.
        var curNum = (int)Mathf.Pow(2, Random.Range(1, 7));
        curBullet.GetComponent<BlockCtrl>().SetNumber(curNum);
        curBullet.GetComponent<BlockCtrl>().SetSortingLayerBeforeShooting();
    }

    private void GenPlaceholders() {
        // Fills rows -1 to -7 above row 0 with placeholders parented to the board so they drift
        // with it.
        for (int i = InvalidRow; i >= InvalidRow - PlaceholderRowNum + 1; i--) {
            for (int j = 0; j < ColNum; j++) {
                var tempObj = PoolCtrl.Instance.GetObject(EntityType.BlockPlaceholder);
                tempObj.transform.SetParent(boardTrans, true);
                tempObj.transform.localPosition = GetBlockPos(i, j);
                tempObj.transform.localScale = new Vector2(1, 1);

                if (i == InvalidRow && j == 0) {
                    highestPlaceholder = tempObj.transform;
                }
            }
        }

        // One more placeholder marks each column's slot on the bullet line.
        for (int c = 0; c < ColNum; c++) {
            var bulletPlaceholderObj = PoolCtrl.Instance.GetObject(EntityType.BlockPlaceholder);
            bulletPlaceholderObj.transform.localPosition = new Vector2(GetBlockX(c), BulletY);
            bulletPlaceholderObj.transform.localScale = new Vector2(1, 1);
        }
    }

    private Vector2 GetBlockPos(int row, int col) {
        return new Vector2(GetBlockX(col), GetBlockY(row));
    }

    /// <summary>
    /// Column centres step by one block width from the board's left edge, e.g. column 0 at -4.88
    /// and column 4 at 4.88.
    /// </summary>
    private float GetBlockX(int col) {
        return -BoardWidth / 2 + BlockWidth / 2 + BlockWidth * col;
    }

    /// <summary>
    /// Rows count down from the board top at local y 8.45: row 0 at 7.23, row -1 at 9.67.
    /// </summary>
    private float GetBlockY(int row) {
        var boardTop = BoardLocalYStart;
        return boardTop - (BlockWidth / 2f + BlockWidth * row);
    }
    #endregion 

    #region Search/Check Board
    /// <summary>
    /// Returns -1 when all 20 rows of the column are filled.
    /// </summary>
    private int GetHighestEmptyRowInCol(int col) {
        for (int i = 0; i < MaxRowNum; i++) {
            if (board[i, col] == null) {
                return i;
            }
        }
        return InvalidRow;
    }

    /// <summary>
    /// Largest row index holding any block, i.e. the row nearest the bullet line; -1 on an empty
    /// board.
    /// </summary>
    private int GetHighestExistRow() {
        for (int i = MaxRowNum - 1; i >= 0; i--) {
            for (int j = 0; j < ColNum; j++) {
                if (board[i, j] != null) {
                    return i;
                }
            }
        }
        return InvalidRow;
    }

    /// <summary>
    /// Measures the block in the largest occupied row index, since that row is nearest the bullet
    /// line; e.g. a block centred at y -6.5 gives -8.94, which is at or below -9.33 + 0.8 = -8.53,
    /// so the round ends.
    /// </summary>
    private bool IsGameOver() {
        Transform highestBlock = null;
        for (int i = MaxRowNum - 1; i >= 0; i--) {
            for (int j = 0; j < ColNum; j++) {
                if (board[i, j] != null) {
                    highestBlock = board[i, j].transform;
                    break;
                }
            }
            if (highestBlock != null) {
                break;
            }
        }

        if (highestBlock == null) {
            highestBlock = highestPlaceholder;
        }

        var pos = highestBlock.transform.position;
        var highestY = pos.y;
        if (highestY - BlockWidth <= BulletY + OffsetYToCheckGameOver) {
            return true;
        } else {
            return false;
        }
    }
    #endregion

    #region Utils
    /// <summary>
    /// Columns cover x from -6.1 up to but not including 6.1; a touch outside returns -1.
    /// </summary>
    private int GetColByTouchPos() {
        var touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        for (int i = 0; i < ColNum; i++) {
            if (GetBlockX(i) - BlockWidth / 2 <= touchPos.x && touchPos.x < GetBlockX(i) + BlockWidth / 2) {
                return i;
            }
        }
        
        return InvalidCol;
    }

    /// <summary>
    /// Linear scan of the grid; gives -1/-1 if the block is no longer on it.
    /// </summary>
    private BlockCoor GetCoorByBlock(BlockCtrl block) {
        for (int i = 0; i < MaxRowNum; i++) {
            for (int j = 0; j < ColNum; j++) {
                if (board[i, j] == block) {
                    return new BlockCoor(i, j);
                }
            }
        }
        return new BlockCoor(InvalidRow, InvalidCol);
    }
    #endregion

    #region Logic Dialog 
    /// <summary>
    /// If the highest occupied row is below 3 the board is only lifted to y 1.35; otherwise the
    /// four rows ending at that row are cleared, e.g. highest row 10 clears rows 7 to 10. Either
    /// way play waits for a new click.
    /// </summary>
    public void Continue() {
        didUseContinue = true;
        var highestExistRow = GetHighestExistRow();
        if (highestExistRow < 3) {
            boardTrans.position = new Vector2(boardTrans.position.x, BoardMoveUpMaxY);
        } else {
            var removeHighestRowIdx = highestExistRow;
            var removeLowestRowIdx = highestExistRow - GameContinueRowNumToRemove + 1;
            
            for (int i = removeHighestRowIdx; i >= removeLowestRowIdx; i-- ) {
                for (int j = 0; j < ColNum; j++) {
                    if (board[i, j] == null) {
                        continue;
                    }
                    PoolCtrl.Instance.ReleaseObject(board[i, j].gameObject);
                    board[i, j] = null;
                }
            }
        }

        CloseContinueDialog();
        ToWaittingStartMode();
    }

    /// <summary>
    /// Opens the game-over dialog with isDelayForAds false; Update passes true when a continue was
    /// already used.
    /// </summary>
    public void GameOver() {
        ShowGameOverDialog(false);
    }

    /// <summary>
    /// Pulses the start prompt between scale 1.1 and 1.0, one second each way, looping forever.
    /// </summary>
    void SetupWaittingStartTxtAnim() {
        DOTween.Sequence()
            .Append(waittingStartTxt.transform.DOScale(1.1f, 1f))
            .Append(waittingStartTxt.transform.DOScale(1.0f, 1f))
            .SetLoops(-1);
    }

    private void ToWaittingInputMode() {
        curGameState = GameSate.WaittingInput;
        waittingStartTxt.gameObject.SetActive(false);
    }

    public void ToWaittingStartMode() {
        curGameState = GameSate.WaittingStart;
        waittingStartTxt.gameObject.SetActive(true);
    }

    /// <summary>
    /// Freezes Time.timeScale and records the state so resuming returns to where play was.
    /// </summary>
    public void OnClickPause() {
        prevGameState = curGameState;
        curGameState = GameSate.Pause;
        Time.timeScale = 0;
        pauseDialog.SetActive(true);
    }

    public void OnClickResume() {
        ClosePauseDialog();
    }


    void ClosePauseDialog() {
        curGameState = prevGameState;
        Time.timeScale = 1;
        pauseDialog.SetActive(false);
    }

    void ShowGameOverDialog(bool isDelayForAds) {
        gameOverDialog.gameObject.SetActive(true);
        gameOverDialog.Show(scoreVal, isDelayForAds);
        // Logs the final score together with whether a continue was used.
        FirebaseUtil.Log_Score(scoreVal, didUseContinue);
    }

    void CloseGameOverDialog() {
        gameOverDialog.gameObject.SetActive(false);
    }

    public void OnClickContinue()
    {
        Continue();
    }

    public void ShowContinueDialog() {
        continueDialog.SetActive(true);
    }

    public void CloseContinueDialog() {
        continueDialog.SetActive(false);
    }

    /// <summary>
    /// timeScale is global, so it is reset first or a restart from pause would leave the reloaded
    /// scene frozen.
    /// </summary>
    public void OnClickRestart() {
        Time.timeScale = 1;
        SceneManager.LoadScene("Battle");
    }
    #endregion
}
