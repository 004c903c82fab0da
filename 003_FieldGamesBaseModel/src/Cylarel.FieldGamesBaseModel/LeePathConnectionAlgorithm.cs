/*
 * Finds a route between two cells of a CellArray by labelling cells with trace indices: empty 0,
 * occupied -1, start 1. A depth-first search runs from the start; each visited cell labels its
 * four neighbours with its index plus one, and the search only steps into a neighbour whose label
 * is exactly one more. The recursion depth is the route length, and any branch not shorter than
 * the best route found so far is cut off. A route is recorded on reaching a cell next to the
 * target. On success, every label other than -1 is reset to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cylarel.FieldGamesBaseModel {
    public class LeePathConnectionAlgorithm : IDisposable {
        /// <summary>
        /// Trace index of an occupied cell; the search never labels or enters it.
        /// </summary>
        private const int FilledCell = -1;
        private List<BaseRouteCellModel> route;
        private int currentRouteLength = 0;
        /// <summary>
        /// Length, counting the target, of the best route found in the current search; TracePoint
        /// only continues while its depth is below this.
        /// </summary>
        private int shortestRouteLength = int.MaxValue;
        private int routesFound = 0;

        /// <summary>
        /// Количество загружаемых маршрутов
        /// </summary>
        public int RoutesToConsider { get; set; } = int.MaxValue;

        /// <summary>
        /// Takes the field's validity check. The CellArray-only constructor leaves
        /// IsCoordinatesValid null, and it must be set before CalculateRoute, since every neighbour
        /// step calls it.
        /// </summary>
        public LeePathConnectionAlgorithm(BaseFieldModel gameField) : this(gameField.CellArray) {
            this.IsCoordinatesValid = gameField.IsCoordinatesValid;
        }
        public LeePathConnectionAlgorithm(CellArray cellArray) {
            this.CellArray = cellArray;
        }

        public CellArray CellArray { get; private set; }

        public Func<Coordinates, bool> IsCoordinatesValid { get; set; }

        /// <summary>
        /// Fills calculatedRoute, cleared first, with the target cell first and the start cell
        /// last, or leaves it empty when no route exists. prohibitedDirections only limits the
        /// first step out of the start, since recursive calls pass none.
        /// </summary>
        public void CalculateRoute(List<BaseRouteCellModel> calculatedRoute, Coordinates from, Coordinates to, 
                    List<Coordinates> prohibitedDirections = null) {
            route = calculatedRoute;
            foreach (BaseRouteCellModel curCell in CellArray.Cells) {
                curCell.TraceIndex = curCell.IsEmpty ? 0 : FilledCell;
            }

            ((BaseRouteCellModel)CellArray[from]).TraceIndex = 1;
            shortestRouteLength = int.MaxValue;

            currentRouteLength = 0;
            route.Clear();
            routesFound = 0;

            // Labels are reset only after a successful search; after a failed one they keep their
            // values until the next CalculateRoute relabels them.
            if (TracePoint(from, to, prohibitedDirections)) {
                foreach (BaseRouteCellModel curCell in CellArray.Cells) {
                    if (curCell.TraceIndex != FilledCell) {
                        curCell.TraceIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the CellArray this instance was built on, so the caller must not use that array
        /// afterwards, and this instance cannot search again.
        /// </summary>
        public void Dispose() {
            this.CellArray.Dispose();
            this.CellArray = null;
        }

        private bool NextTrace(Coordinates from, Coordinates shift, Coordinates to) {
            var result = false;
            var translatedCoordinates = from + shift;

            if (IsCoordinatesValid(translatedCoordinates)) {
                if (CellArray[translatedCoordinates] is BaseRouteCellModel translatedCell) {
                    if (CellArray[from] is BaseRouteCellModel curCell) {
                        // Follows the label gradient only, so each recursion level moves one label
                        // step further from the start.
                        if (translatedCell.TraceIndex == curCell.TraceIndex+1 && translatedCell.TraceIndex != FilledCell) {
                            result = TracePoint(translatedCoordinates, to);
                        }
                     }
                }
            }
            return result;
        }

        private void SetNextTraceIndex(Coordinates from, Coordinates shift) {
            var translatedCoordinates = from + shift;

            if (IsCoordinatesValid(translatedCoordinates)) {
                if (CellArray[translatedCoordinates] is BaseRouteCellModel translatedCell) {
                    if (CellArray[from] is BaseRouteCellModel curCell) {
                        // Labels an unvisited neighbour, or lowers one that was labelled through a
                        // longer path; occupied cells keep -1.
                        if (translatedCell.TraceIndex == 0 || 
                                    (translatedCell.TraceIndex > curCell.TraceIndex + 1) && translatedCell.TraceIndex != FilledCell) {
                            translatedCell.TraceIndex = curCell.TraceIndex + 1;
                        }
                    }
                }
            }
        }

        private bool TracePoint(Coordinates from, Coordinates to, List<Coordinates> prohibitedDirections = null) {
            var result = false;
            var fromColumn = from.Column;
            var fromRow = from.Row;
            var toColumn = to.Column;
            var toRow = to.Row;
            // currentRouteLength is the recursion depth: incremented on entry, decremented on
            // every exit.
            currentRouteLength++;
            if (shortestRouteLength > currentRouteLength) {
                // Adjacency is tested by coordinates only, so the target itself may be occupied.
                // Example: a start next to its target records the route [target, start] with a
                // shortest length of 2.
                if (fromColumn - 1 == toColumn && fromRow == toRow ||
                    fromColumn == toColumn && fromRow - 1 == toRow ||
                    fromColumn + 1 == toColumn && fromRow == toRow ||
                    fromColumn == toColumn && fromRow + 1 == toRow) {
                    result = true;
                    // Discards the cells of any longer route recorded earlier; the callers on the
                    // new path re-add themselves while unwinding.
                    route.Clear();
                    route.Add(CellArray[to] as BaseRouteCellModel);
                    route.Add(CellArray[from] as BaseRouteCellModel);
                    shortestRouteLength = currentRouteLength + 1;
                    routesFound++;
                } else {
                    SetNextTraceIndex(from, Coordinates.Down);
                    SetNextTraceIndex(from, Coordinates.Left);
                    SetNextTraceIndex(from, Coordinates.Up);
                    SetNextTraceIndex(from, Coordinates.Right);
                    var vectorsToTry = new List<Coordinates>();

                    // The signs of this offset choose the order in which shifts are tried.
                    // Example: row 5, column 2 gives Right, Up, Down, Left; row -4, column 1 gives
                    // Down, Right, Left, Up; row 0, column -3 gives Left, Up, Down, Right.
                    var targetPointLocation = to - from;
                    if (targetPointLocation.Row >= targetPointLocation.Column && targetPointLocation.Column != 0 ||
                        targetPointLocation.Row == 0) {
                        if (targetPointLocation.Column < 0) {
                            vectorsToTry.Add(Coordinates.Left);
                            if (targetPointLocation.Row >= 0) {
                                vectorsToTry.Add(Coordinates.Up);
                                vectorsToTry.Add(Coordinates.Down);
                            } else {
                                vectorsToTry.Add(Coordinates.Down);
                                vectorsToTry.Add(Coordinates.Up);
                            }
                            vectorsToTry.Add(Coordinates.Right);
                        }
                        else {
                            vectorsToTry.Add(Coordinates.Right);
                            if (targetPointLocation.Row >= 0) {
                                vectorsToTry.Add(Coordinates.Up);
                                vectorsToTry.Add(Coordinates.Down);
                            }
                            else {
                                vectorsToTry.Add(Coordinates.Down);
                                vectorsToTry.Add(Coordinates.Up);
                            }
                            vectorsToTry.Add(Coordinates.Left);
                        }
                    } else if (targetPointLocation.Row < 0){
                        vectorsToTry.Add(Coordinates.Down);
                        if (targetPointLocation.Column >= 0) {
                            vectorsToTry.Add(Coordinates.Right);
                            vectorsToTry.Add(Coordinates.Left);
                        }
                        else {
                            vectorsToTry.Add(Coordinates.Left);
                            vectorsToTry.Add(Coordinates.Right);
                        }
                        vectorsToTry.Add(Coordinates.Up);
                    }
                    else {
                        vectorsToTry.Add(Coordinates.Up);
                        if (targetPointLocation.Column >= 0) {
                            vectorsToTry.Add(Coordinates.Right);
                            vectorsToTry.Add(Coordinates.Left);
                        }
                        else {
                            vectorsToTry.Add(Coordinates.Left);
                            vectorsToTry.Add(Coordinates.Right);
                        }
                        vectorsToTry.Add(Coordinates.Down);
                    }

                    if (prohibitedDirections != null) {
                        foreach (var curDirection in prohibitedDirections) {
                            vectorsToTry.Remove(curDirection);
                        }
                    }

                    // Every remaining shift is tried even after one succeeds, so a shorter route
                    // through a later neighbour can replace the one found.
                    foreach (var curVector in vectorsToTry) {
                        if (routesFound < RoutesToConsider) {
                            if (NextTrace(from, curVector, to)) {
                                result = true;
                            }
                        }
                    }

                    if (result) {
                        // Added after all neighbours have been tried, so each cell appears once,
                        // after the cells of the deeper part of the route.
                        route.Add(CellArray[from] as BaseRouteCellModel);
                    }
                }
            }

            currentRouteLength--;

            return result;
        }

    }
}
