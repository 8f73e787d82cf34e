using UnityEngine;

/// <summary>
/// The kinds of board cell a stage is made of. StageData fills the stage grid with these values
/// and StageManager and GameEngine read them back as (int)MapData.X.
/// </summary>
public enum MapData {
	// A normal cell with a fruit on it.
	BLOCK_BLANK = 0,
	// A normal cell that starts without a fruit; it turns into BLOCK_BLANK when a fruit lands.
	BLOCK_BLANK_NOFRUIT,
	// A normal cell whose fruit starts trapped; only fruit power frees it (rescue stages).
	BLOCK_BLANK_TRAPPED_FRUIT,
	// Written on every cell whose fruit is cleared.
	BLOCK_BLANK_W = 6,
	// A cell cleared for the second time.
	BLOCK_BLANK_H,
	// A fruit on mud; clearing the fruit clears the mud (mud stages count these).
	BLOCK_MUD,
	// A stone: no fruit, fruits above it stop falling, and it never breaks.
	BLOCK_FRING,
	// A mushroom: no fruit, blocks falling, and breaks when a fruit next to it is cleared
	// (mushroom stages count these).
	BLOCK_MUSHROOM,
	// A two-hit wall: the first hit turns it into a mushroom.
	BLOCK_BLANK_WALL2,
	// A fruit under one chain.
	BLOCK_CHAIN1,
	// A fruit under two chains.
	BLOCK_CHAIN2,
	// A fruit under three chains. Only some fall and move checks know it, so no stage uses it.
	BLOCK_CHAIN3,
	// Not a cell: the cube type of a diamond, kept apart from the fruit types 1 to 6.
	BLOCK_DIAMOND = 100
}
